using System;
using Kuchibi.Stones;
using Kuchibi.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Kuchibi.Tests
{
    /// <summary>Playing, from the program's start, through the game's own boards and managers.</summary>
    public class PlayTests
    {
        [Fact]
        public void TimerGameEndsWhenTimeRunsOutAndKeepsTheHighscore()
        {
            string folder;
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                BoardTimer board = (BoardTimer)driver.StartGame(Mode.TIMER, GameDataBase.Difficulty.EASY);
                GameDataTimer data = (GameDataTimer)driver.Game.SaveGame.getGameData();
                double before = data.TimeInMillis;
                driver.Step(30);
                Assert.True(data.TimeInMillis < before);
                GameDriver.OnGameThread(() =>
                {
                    data.addScore(1234, driver.Game.ScoreManager, board.MyHUD);
                    data.TimeInMillis = 50;
                });
                driver.StepUntil(() => board.MyBoardPhase == BoardBase.BoardPhase.GAME_OVER, 120, "game over");
                driver.WaitForDialog<KuchibiConfirmDialog>(1200);
                driver.Press(Buttons.A);
                driver.WaitForDialog<MainDialog>();
                int list = 3; // timer, easy
                Assert.Equal(0, driver.Game.TopScores.indexOf(list, driver.Game.GameInitComponent.Gamertag));
                driver.StepUntil(() => !driver.Game.SaveWorker.isSavingActive(), 300, "saved");
                driver.KeepSaveFolder = true;
                folder = driver.SaveFolder;
            }
            using (GameDriver driver = new GameDriver(folder))
            {
                driver.ToMainMenu();
                ScoreListDialogBase.Representation highscores = driver.Game.GameData.CommonHighscores.getHighscoreListRepresentation(3);
                Assert.StartsWith(Environment.UserName, highscores.mGamertagColumn);
                Assert.StartsWith(1234.ToString("N0"), highscores.mScoreColumn);
                Assert.Equal(0, driver.Game.TopScores.indexOf(3, Environment.UserName));
            }
        }

        [Fact]
        public void MarathonMovesTheCursorFlipsPausesAndContinuesTheSavedGame()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                BoardMarathon board = (BoardMarathon)driver.StartGame(Mode.MARATHON, GameDataBase.Difficulty.EASY);
                Point start = GameDriver.Field<Point>(board, "mCurrent");
                driver.Stick(new Vector2(1, 0));
                Point cursor = GameDriver.Field<Point>(board, "mCurrent");
                Assert.Equal(new Point(start.X + 1, start.Y), cursor);

                // A straight stone under the cursor turns between horizontal and vertical.
                BasicStone[,] stones = GameDriver.Field<BasicStone[,]>(board, "mStones");
                StraightStone straight = null;
                GameDriver.OnGameThread(() =>
                {
                    straight = new StraightStone(true, cursor, -1, 0, stones, driver.Game);
                    stones[cursor.X, cursor.Y] = straight;
                });
                driver.Press(Buttons.A);
                Assert.False(straight.Horizontal);
                driver.StepUntil(() => board.MyBoardPhase == BoardBase.BoardPhase.PLAY, 1200, "turn over");
                driver.CloseMessages();

                // Start pauses; back to the main menu saves the game first.
                driver.PauseAndGoBackToMainMenu();
                Assert.NotNull(driver.Game.SaveGame.getGameData());

                // Starting a marathon again offers the saved game.
                driver.Select(0);
                driver.WaitForDialog<GameModeDialog>();
                driver.Select((int)Mode.MARATHON);
                driver.WaitForDialog<KuchibiYesNoDialog>();
                driver.Press(Buttons.A);
                driver.StepUntil(() => driver.Game.Phase == Phase.PLAY, 600, "continued");
                Assert.Equal(GameDataBase.Difficulty.EASY, driver.Game.SaveGame.getGameData().GameDifficulty);
            }
        }

        [Fact]
        public void SurvivalXSurrendersTheLevelAndAFullBoardEndsTheGame()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                BoardSurvival board = (BoardSurvival)driver.StartGame(Mode.SURVIVAL, GameDataBase.Difficulty.EASY);
                BasicStone[,] stones = GameDriver.Field<BasicStone[,]>(board, "mStones");
                GameDataBase data = driver.Game.SaveGame.getGameData();
                // With a cell free, X locks the stones left and goes on to the next level.
                GameDriver.OnGameThread(() => stones[0, 0] = null);
                int level = data.getActualLevel();
                driver.Press(Buttons.X);
                Assert.Equal(level + 1, data.getActualLevel());
                Assert.True(stones[4, 4] == null || stones[4, 4].IsLocked);
                driver.StepUntil(() => board.MyBoardPhase == BoardBase.BoardPhase.PLAY, 1200, "next level");
                driver.CloseMessages();
                // With no cell free, X ends the game.
                GameDriver.OnGameThread(() =>
                {
                    for (int x = 0; x < BoardBase.BOARD_SIZE; x++)
                        for (int y = 0; y < BoardBase.BOARD_SIZE; y++)
                            if (stones[x, y] == null)
                                stones[x, y] = new StraightStone(true, new Point(x, y), -1, 0, stones, driver.Game);
                });
                driver.Press(Buttons.X);
                Assert.Equal(BoardBase.BoardPhase.GAME_OVER, board.MyBoardPhase);
            }
        }

        [Fact]
        public void ScrambleXDropsTheNextStoneAtOnce()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                BoardScramble board = (BoardScramble)driver.StartGame(Mode.SCRAMBLE, GameDataBase.Difficulty.EASY);
                object manager = GameDriver.Field<object>(board, "mScrambleManager");
                driver.StepUntil(() => GameDriver.Field<object>(manager, "mPhase").ToString() == "WAIT_FOR_DROP", 600, "waiting stone");
                float timeLeft = GameDriver.Field<float>(manager, "mTimeUntilDrop");
                Assert.True(timeLeft > 0.5f);
                driver.Press(Buttons.X, 2);
                Assert.Equal("DROP", GameDriver.Field<object>(manager, "mPhase").ToString());
            }
        }

        [Fact]
        public void UnpluggedPadPausesPlayUntilItIsBack()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                driver.StartGame(Mode.TIMER, GameDataBase.Difficulty.EASY);
                GameDataTimer data = (GameDataTimer)driver.Game.SaveGame.getGameData();
                GameDriver.OnGameThread(VirtualController.detach);
                driver.Step(5);
                Assert.True(driver.Game.isPaused());
                double time = data.TimeInMillis;
                driver.Step(30);
                Assert.Equal(time, data.TimeInMillis);
                GameDriver.OnGameThread(VirtualController.attach);
                driver.Step(5);
                Assert.False(driver.Game.isPaused());
                driver.Step(30);
                Assert.True(data.TimeInMillis < time);
            }
        }

        [Fact]
        public void DisconnectedSaveDeviceAsksAndPlayGoesOnWithoutSaving()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                driver.StartGame(Mode.MARATHON, GameDataBase.Difficulty.EASY);
                try
                {
                    StorageDevice.Default.IsConnected = false;
                    Guide.NextMessageBoxAnswer = 1; // "disconnected": do not choose another device
                    driver.Game.SaveWorker.addSaveClient(driver.Game.SaveGame);
                    driver.StepUntil(() => Guide.LastMessageBoxTitle == driver.Game.getResourceText("saveWorker_dialog1_title_deviceDisconnected")
                        && Guide.NextMessageBoxAnswer == null, 300, "device disconnected message");
                    Guide.NextMessageBoxAnswer = 0; // "really play without saving?": yes
                    driver.StepUntil(() => driver.Game.SaveWorker.StorageDevice == null, 300, "playing without saving");
                    Assert.Equal(driver.Game.getResourceText("saveWorker_dialog2_title_reallyPlayWithoutSaving"), Guide.LastMessageBoxTitle);
                    driver.StepUntil(() => !driver.Game.SaveWorker.isSavingActive() && !driver.Game.GameInitComponent.Enabled, 300, "saving dropped");
                    driver.Step(10);
                    Assert.False(driver.Game.isPaused());
                    Assert.True(driver.Game.getBoard().Enabled);
                }
                finally
                {
                    StorageDevice.Default.IsConnected = true;
                    Guide.NextMessageBoxAnswer = null;
                }
            }
        }

        [Fact]
        public void TrialStopsAboveLevelTwoWithTheTeaser()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                driver.StartGame(Mode.MARATHON, GameDataBase.Difficulty.EASY);
                GameDataBase data = driver.Game.SaveGame.getGameData();
                GameDriver.OnGameThread(() => { data.advanceToNextLevel(); data.advanceToNextLevel(); });
                driver.WaitForDialog<FullVersionTeaserDialog>();
                Assert.True(driver.Game.isPaused());
                // Its second choice goes back to the main menu, past the auto-save notice.
                driver.Press(Buttons.B);
                driver.WaitForDialog<KuchibiConfirmDialog>();
                driver.Press(Buttons.A);
                driver.WaitForDialog<MainDialog>();
            }
        }

        [Fact]
        public void MedalReplayPlaysTheRecordedMoveBack()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                BoardMarathon board = (BoardMarathon)driver.StartGame(Mode.MARATHON, GameDataBase.Difficulty.EASY);
                GameLib.IO.TypedMemoryWriter recording = GameDriver.Field<GameLib.IO.TypedMemoryWriter>(board, "mReplayDataWriter");
                driver.Stick(new Vector2(0, 1));
                Point flipped = GameDriver.Field<Point>(board, "mCurrent");
                driver.Press(Buttons.A);
                byte[] replay = recording.toArray();
                driver.StepUntil(() => board.MyBoardPhase == BoardBase.BoardPhase.PLAY, 1200, "turn over");
                driver.CloseMessages();
                driver.PauseAndGoBackToMainMenu();

                // The recorded turn becomes the replay of the first medal; A on it in the medals list plays it.
                GameDriver.Field<byte[][]>(driver.Game.SaveGame.MedalData, "mReplayData")[0] = replay;
                driver.Select(1);
                driver.WaitForDialog<HighscoresAndMedalsDialog>();
                driver.Select(0);
                driver.WaitForDialog<MedalsDialog>();
                driver.Press(Buttons.A);
                driver.StepUntil(() => driver.Game.Phase == Phase.REPLAY, 300, "replay");
                BoardBase replayBoard = driver.Game.getBoard();
                driver.StepUntil(() => GameDriver.Field<Point>(replayBoard, "mCurrent") == flipped, 1200, "cursor walks to the recorded move");
                // B ends the replay.
                driver.Step(30);
                driver.Press(Buttons.B);
                driver.StepUntil(() => driver.Game.Phase == Phase.MAIN_MENU, 300, "back to the menu");
            }
        }
    }
}
