/*
 * Starts games in each mode through GameDriver and changes boards, stones and game data on the
 * game thread. Buttons are then pressed, and phases, scores, medals, pause state and saved data
 * are checked. Private fields such as mStones, mCurrent and the scramble manager's state are read
 * through GameDriver.Field or set by reflection. The helpers corner and straight build stones,
 * flipAt places them and plays one scoring turn, and medalValue reads a medal total by its
 * position in MedalData's enumeration. The loop test seeds KuchibiGame.sRandom so that refills
 * repeat.
 */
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
            long total;
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                // StartGame returns a BoardBase; the cast throws if the mode created another board
                // type.
                BoardTimer board = (BoardTimer)driver.StartGame(Mode.TIMER, GameDataBase.Difficulty.EASY);
                GameDataTimer data = (GameDataTimer)driver.Game.SaveGame.getGameData();
                double before = data.TimeInMillis;
                driver.Step(30);
                // Thirty steps of play must take time off the clock.
                Assert.True(data.TimeInMillis < before);
                // Passing below an orb's mark uses that orb up.
                int orbs = data.ActiveTimeOrbCount;
                Assert.True(orbs > 1);
                // For example, with orbs = 4 the clock is set to 3 * 10000 + 1000 + 20 = 31020,
                // and five steps later ActiveTimeOrbCount must be 3.
                GameDriver.OnGameThread(() => data.TimeInMillis = (orbs - 1) * 10000 + 1000 + 20);
                driver.Step(5);
                Assert.Equal(orbs - 1, data.ActiveTimeOrbCount);
                GameDriver.OnGameThread(() =>
                {
                    // The 1234 points are added before the clock drops to 50, so the total checked
                    // at game over is at least 1234.
                    data.addScore(1234, driver.Game.ScoreManager, board.MyHUD);
                    data.TimeInMillis = 50;
                });
                driver.StepUntil(() => board.MyBoardPhase == BoardBase.BoardPhase.GAME_OVER, 120, "game over");
                total = data.TotalScore;
                Assert.True(total >= 1234);
                driver.WaitForDialog<KuchibiConfirmDialog>(1200);
                driver.Press(Buttons.A);
                driver.WaitForDialog<MainDialog>();
                int list = 3; // timer, easy
                // indexOf returning 0 means the player's gamertag holds first place in list 3.
                Assert.Equal(0, driver.Game.TopScores.indexOf(list, driver.Game.GameInitComponent.Gamertag));
                driver.StepUntil(() => !driver.Game.SaveWorker.isSavingActive(), 300, "saved");
                driver.KeepSaveFolder = true;
                folder = driver.SaveFolder;
            }
            // A second driver on the kept folder checks that the highscore and the top-score entry
            // were loaded back.
            using (GameDriver driver = new GameDriver(folder))
            {
                driver.ToMainMenu();
                ScoreListDialogBase.Representation highscores = driver.Game.GameData.CommonHighscores.getHighscoreListRepresentation(3);
                Assert.StartsWith(Environment.UserName, highscores.mGamertagColumn);
                // Rows end with a newline and scores use N0, the current culture's grouping. For
                // example, 1234 shows as "1,234\n" under an English culture.
                Assert.StartsWith(total.ToString("N0") + "\n", highscores.mScoreColumn);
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
                // mCurrent is the board's cursor cell. One push right adds 1 to X, so (4, 4) would
                // become (5, 4).
                Point start = GameDriver.Field<Point>(board, "mCurrent");
                driver.Stick(new Vector2(1, 0));
                Point cursor = GameDriver.Field<Point>(board, "mCurrent");
                Assert.Equal(new Point(start.X + 1, start.Y), cursor);

                // A straight stone under the cursor turns between horizontal and vertical.
                BasicStone[,] stones = GameDriver.Field<BasicStone[,]>(board, "mStones");
                StraightStone straight = null;
                GameDriver.OnGameThread(() =>
                {
                    // The stone is built and stored on the game thread. Its first argument true
                    // makes it horizontal, which the assert after A relies on.
                    straight = new StraightStone(true, cursor, -1, 0, stones, driver.Game);
                    stones[cursor.X, cursor.Y] = straight;
                });
                driver.Press(Buttons.A);
                // Horizontal is checked right after the press and before waiting for PLAY, so the
                // stone has already turned by then.
                Assert.False(straight.Horizontal);
                driver.StepUntil(() => board.MyBoardPhase == BoardBase.BoardPhase.PLAY, 1200, "turn over");
                // Messages from the turn are closed before Start, so that the pause dialog is the
                // next one waited for.
                driver.CloseMessages();

                // Start pauses; B resumes once the buttons are released.
                driver.Press(Buttons.Start);
                driver.WaitForDialog<PauseDialog>();
                Assert.True(driver.Game.isPaused());
                // Its options close with B back to the pause menu.
                driver.Select(3);
                driver.WaitForDialog<OptionsDialog>();
                driver.Press(Buttons.B);
                driver.WaitForDialog<PauseDialog>();
                driver.Press(Buttons.B);
                driver.StepUntil(() => !driver.Game.isPaused() && driver.Dialog == null, 300, "resumed");
                // Back to the main menu from the pause menu saves the game first.
                driver.PauseAndGoBackToMainMenu();
                Assert.NotNull(driver.Game.SaveGame.getGameData());

                // Starting a marathon again offers the saved game.
                driver.Select(0);
                driver.WaitForDialog<GameModeDialog>();
                // Mode.MARATHON's numeric value is used as its index in the game-mode list.
                driver.Select((int)Mode.MARATHON);
                driver.WaitForDialog<KuchibiYesNoDialog>();
                driver.Press(Buttons.A);
                driver.StepUntil(() => driver.Game.Phase == Phase.PLAY, 600, "continued");
                // The continued game has the difficulty the first game started with.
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
                // Cell (4, 4) is sampled for the rest of the board: after X it must be empty or
                // locked.
                Assert.True(stones[4, 4] == null || stones[4, 4].IsLocked);
                driver.StepUntil(() => board.MyBoardPhase == BoardBase.BoardPhase.PLAY, 1200, "next level");
                driver.CloseMessages();
                // With no cell free, X ends the game.
                GameDriver.OnGameThread(() =>
                {
                    // Every empty cell gets a straight stone, so no cell is free when X is
                    // pressed.
                    for (int x = 0; x < BoardBase.BOARD_SIZE; x++)
                        for (int y = 0; y < BoardBase.BOARD_SIZE; y++)
                            if (stones[x, y] == null)
                                stones[x, y] = new StraightStone(true, new Point(x, y), -1, 0, stones, driver.Game);
                });
                driver.Press(Buttons.X);
                // Game over is checked right after the press, with no waiting, so X ends the game
                // at once.
                Assert.Equal(BoardBase.BoardPhase.GAME_OVER, board.MyBoardPhase);
            }
        }

        [Fact]
        public void ScrambleXDropsTheNextStoneAtOnceAndAFullColumnEndsTheGame()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                BoardScramble board = (BoardScramble)driver.StartGame(Mode.SCRAMBLE, GameDataBase.Difficulty.EASY);
                // The manager is read as object and its mPhase enum is compared through ToString,
                // so the test does not name the manager's type.
                object manager = GameDriver.Field<object>(board, "mScrambleManager");
                driver.StepUntil(() => GameDriver.Field<object>(manager, "mPhase").ToString() == "WAIT_FOR_DROP", 600, "waiting stone");
                float timeLeft = GameDriver.Field<float>(manager, "mTimeUntilDrop");
                // More than 0.5 is still left in mTimeUntilDrop, so the DROP phase after X comes
                // from the button and not from the timer running out.
                Assert.True(timeLeft > 0.5f);
                driver.Press(Buttons.X, 2);
                Assert.Equal("DROP", GameDriver.Field<object>(manager, "mPhase").ToString());

                // A stone dropping into a full column overflows the board: game over.
                BasicStone[,] stones = GameDriver.Field<BasicStone[,]>(board, "mStones");
                // The column of mNextStone is filled in every empty cell, so the stone has nowhere
                // to land.
                int column = GameDriver.Field<BasicStone>(manager, "mNextStone").Coords.X;
                GameDriver.OnGameThread(() =>
                {
                    for (int y = 0; y < BoardBase.BOARD_SIZE; y++)
                        if (stones[column, y] == null)
                            stones[column, y] = new StraightStone(true, new Point(column, y), -1, 0, stones, driver.Game);
                });
                driver.StepUntil(() => board.MyBoardPhase == BoardBase.BoardPhase.GAME_OVER, 600, "overflow");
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
                // detach is passed as a method group and run on the game thread. Five steps later
                // play must be paused.
                GameDriver.OnGameThread(VirtualController.detach);
                driver.Step(5);
                Assert.True(driver.Game.isPaused());
                double time = data.TimeInMillis;
                driver.Step(30);
                // The clock must not move at all during 30 paused steps.
                Assert.Equal(time, data.TimeInMillis);
                GameDriver.OnGameThread(VirtualController.attach);
                driver.Step(5);
                Assert.False(driver.Game.isPaused());
                driver.Step(30);
                // Five steps after attach the pause is lifted, and 30 more steps take time off the
                // clock again.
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
                    // IsConnected and NextMessageBoxAnswer are statics, and finally resets them.
                    // That way a failing step still leaves later tests with a connected device and
                    // no queued answer.
                    StorageDevice.Default.IsConnected = false;
                    Guide.NextMessageBoxAnswer = 1; // "disconnected": do not choose another device
                    // Registering SaveGame as a save client starts a save while the device is
                    // disconnected.
                    driver.Game.SaveWorker.addSaveClient(driver.Game.SaveGame);
                    // The wait ends when the title matches and the queued answer has been taken,
                    // which happens when NextMessageBoxAnswer is null again.
                    driver.StepUntil(() => Guide.LastMessageBoxTitle == driver.Game.getResourceText("saveWorker_dialog1_title_deviceDisconnected")
                        && Guide.NextMessageBoxAnswer == null, 300, "device disconnected message");
                    Guide.NextMessageBoxAnswer = 0; // "really play without saving?": yes
                    // A null StorageDevice shows that playing without saving was chosen, and the
                    // last title shows that the second question was the one answered.
                    driver.StepUntil(() => driver.Game.SaveWorker.StorageDevice == null, 300, "playing without saving");
                    Assert.Equal(driver.Game.getResourceText("saveWorker_dialog2_title_reallyPlayWithoutSaving"), Guide.LastMessageBoxTitle);
                    // Once saving is inactive and GameInitComponent is disabled, play must go on
                    // unpaused with the board enabled.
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
                // Two level-ups inside one game-thread call take the trial game above level two,
                // which must pause it and show the teaser.
                GameDriver.OnGameThread(() => { data.advanceToNextLevel(); data.advanceToNextLevel(); });
                driver.WaitForDialog<FullVersionTeaserDialog>();
                Assert.True(driver.Game.isPaused());
                // Its second choice goes back to the main menu, past the auto-save notice.
                driver.Press(Buttons.B);
                driver.WaitForDialog<KuchibiConfirmDialog>();
                // A on the notice leads to the main menu.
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
                // mReplayDataWriter records the turns of the game, and toArray right after A takes
                // the bytes recorded up to and including the flip.
                GameLib.IO.TypedMemoryWriter recording = GameDriver.Field<GameLib.IO.TypedMemoryWriter>(board, "mReplayDataWriter");
                driver.Stick(new Vector2(0, 1));
                // The cell the cursor reaches after one push up is the one flipped, and the replay
                // cursor must later reach the same cell.
                Point flipped = GameDriver.Field<Point>(board, "mCurrent");
                // A straight stone always flips, so the move is recorded.
                BasicStone[,] stones = GameDriver.Field<BasicStone[,]>(board, "mStones");
                GameDriver.OnGameThread(() => stones[flipped.X, flipped.Y] = new StraightStone(true, flipped, -1, 0, stones, driver.Game));
                driver.Press(Buttons.A);
                byte[] replay = recording.toArray();
                driver.StepUntil(() => board.MyBoardPhase == BoardBase.BoardPhase.PLAY, 1200, "turn over");
                driver.CloseMessages();
                driver.PauseAndGoBackToMainMenu();

                // The recorded turn becomes the replay of the first medal; A on it in the medals list plays it.
                GameDriver.Field<byte[][]>(driver.Game.SaveGame.MedalData, "mReplayData")[0] = replay;
                // Index 1 is RECORDS in the main menu.
                driver.Select(1);
                driver.WaitForDialog<HighscoresAndMedalsDialog>();
                driver.Select(0);
                driver.WaitForDialog<MedalsDialog>();
                driver.Press(Buttons.A);
                driver.StepUntil(() => driver.Game.Phase == Phase.REPLAY, 300, "replay");
                BoardBase replayBoard = driver.Game.getBoard();
                // The board is read once the phase is REPLAY, and its cursor must walk to the
                // recorded cell within the wait's limit.
                driver.StepUntil(() => GameDriver.Field<Point>(replayBoard, "mCurrent") == flipped, 1200, "cursor walks to the recorded move");
                // B ends the replay.
                driver.Step(30);
                driver.Press(Buttons.B);
                driver.StepUntil(() => driver.Game.Phase == Phase.MAIN_MENU, 300, "back to the menu");
            }
        }

        private static long medalValue(MedalData medals, MedalData.MedalType type)
        {
            // Walks MedalData's enumeration and counts positions, so a MedalType value must equal
            // the position of its MedalInfo. A type past the end throws ArgumentException carrying
            // the type's name.
            int i = 0;
            foreach (MedalData.MedalInfo info in medals)
                if (i++ == (int)type)
                    return info.mValue;
            throw new ArgumentException(type.ToString());
        }

        /// <summary>Puts stones on the board, then flips the one at the cursor and waits for the turn to end.</summary>
        private static void flipAt(GameDriver driver, BoardBase board, int x, int y, Func<BasicStone[,], KuchibiGame, (int, int, BasicStone)[]> stones)
        {
            BasicStone[,] field = GameDriver.Field<BasicStone[,]>(board, "mStones");
            GameDriver.OnGameThread(() =>
            {
                // The function receives the board array and the game and returns (x, y, stone)
                // triples. Each stone replaces whatever is in its cell.
                foreach ((int sx, int sy, BasicStone stone) in stones(field, driver.Game))
                    field[sx, sy] = stone;
                // The cursor is set through BoardBase's private mCurrent, so A flips the stone at
                // (x, y).
                typeof(BoardBase).GetField("mCurrent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(board, new Point(x, y));
            });
            driver.Press(Buttons.A);
            // The phase is checked right after A, so the given stones must make a flip that
            // scores.
            Assert.Equal(BoardBase.BoardPhase.COLLECT_SCORES, board.MyBoardPhase);
            driver.StepUntil(() => board.MyBoardPhase == BoardBase.BoardPhase.PLAY, 1200, "turn over");
            driver.CloseMessages();
        }

        /// <summary>
        /// The seed chooses the corner type. The loop test gives 0.1, 0.4, 0.7 and 0.9 as
        /// bottom-right, bottom-left, top-left and top-right.
        /// </summary>
        private static CornerStone corner(BasicStone[,] stones, KuchibiGame game, int x, int y, double seed)
        {
            return new CornerStone(new Point(x, y), seed, -1, 0, stones, game);
        }

        /// <summary>
        /// Builds a StraightStone at (x, y), horizontal when the flag is true.
        /// </summary>
        private static StraightStone straight(BasicStone[,] stones, KuchibiGame game, int x, int y, bool horizontal)
        {
            return new StraightStone(horizontal, new Point(x, y), -1, 0, stones, game);
        }

        [Fact]
        public void LoopsStreaksAndKuchibisIgniteScoreAndCountTowardsMedals()
        {
            const double BOTTOM_RIGHT = 0.1, BOTTOM_LEFT = 0.4, TOP_LEFT = 0.7, TOP_RIGHT = 0.9;
            // Refills after an ignition may set off more by chance; the same draws make it repeatable.
            KuchibiGame.sRandom = new Random(7);
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                BoardBase board = driver.StartGame(Mode.MARATHON, GameDataBase.Difficulty.EASY);
                GameDataBase data = driver.Game.SaveGame.getGameData();
                MedalData medals = driver.Game.SaveGame.MedalData;
                // Counting bronzes before the turns lets the last asserts measure exactly one
                // medal gained.
                int bronzes = medals.getMedalCount(MedalData.Medal.BRONZE);

                // Three corners and a fourth turned away: turning it closes a loop of four.
                flipAt(driver, board, 4, 4, (f, g) => new[] {
                    (3, 3, (BasicStone)corner(f, g, 3, 3, BOTTOM_RIGHT)), (4, 3, corner(f, g, 4, 3, BOTTOM_LEFT)),
                    (3, 4, corner(f, g, 3, 4, TOP_RIGHT)), (4, 4, corner(f, g, 4, 4, BOTTOM_LEFT)), (4, 5, straight(f, g, 4, 5, true)) });
                // The turn at (4, 4) had bottom-right at (3, 3), bottom-left at (4, 3) and
                // top-right at (3, 4), with (4, 4) flipped; after it, at least one loop is counted
                // and the score has risen above zero.
                long loops = medalValue(medals, MedalData.MedalType.TOTAL_LOOPS);
                Assert.True(loops >= 1);
                long afterLoop = data.TotalScore;
                Assert.True(afterLoop > 0);

                // A row of horizontal stones with one vertical: flipping it makes a streak from border to border.
                flipAt(driver, board, 4, 8, (f, g) =>
                {
                    // One triple for each column along y = 8. Every stone is horizontal except the
                    // one at x = 4, which is the one flipped, so afterwards the whole row is
                    // horizontal.
                    var row = new (int, int, BasicStone)[BoardBase.BOARD_SIZE];
                    for (int x = 0; x < BoardBase.BOARD_SIZE; x++)
                        row[x] = (x, 8, straight(f, g, x, 8, x != 4));
                    return row;
                });
                Assert.True(medalValue(medals, MedalData.MedalType.TOTAL_STREAKS) >= 1);
                Assert.True(data.TotalScore > afterLoop);

                // A ring of eight closed around one stone is a kuchibi.
                long afterStreak = data.TotalScore, kuchibis = medalValue(medals, MedalData.MedalType.TOTAL_KUCHIBIS);
                loops = medalValue(medals, MedalData.MedalType.TOTAL_LOOPS);
                // Eight stones around (4, 4): corners at (3, 3), (5, 3), (3, 5) and (5, 5) with
                // straights between them. The top middle (4, 3) starts vertical and is the one
                // flipped.
                flipAt(driver, board, 4, 3, (f, g) => new[] {
                    (3, 3, (BasicStone)corner(f, g, 3, 3, BOTTOM_RIGHT)), (4, 3, straight(f, g, 4, 3, false)), (5, 3, corner(f, g, 5, 3, BOTTOM_LEFT)),
                    (3, 4, straight(f, g, 3, 4, false)), (5, 4, straight(f, g, 5, 4, false)),
                    (3, 5, corner(f, g, 3, 5, TOP_RIGHT)), (4, 5, straight(f, g, 4, 5, true)), (5, 5, corner(f, g, 5, 5, TOP_LEFT)) });
                Assert.True(medalValue(medals, MedalData.MedalType.TOTAL_KUCHIBIS) > kuchibis);
                Assert.True(data.TotalScore > afterStreak);

                // Totals reaching a threshold earn the medal.
                loops = medalValue(medals, MedalData.MedalType.TOTAL_LOOPS);
                Assert.Equal(50, MedalData.getThreshold(MedalData.MedalType.TOTAL_LOOPS, MedalData.Medal.BRONZE));
                // Adding 49 - loops stops the total one short of the bronze threshold of 50. For
                // example, with loops = 3 the call adds 46.
                GameDriver.OnGameThread(() => medals.registerTotalValue(49 - loops, MedalData.MedalType.TOTAL_LOOPS));
                Assert.Equal(bronzes, medals.getMedalCount(MedalData.Medal.BRONZE));
                // One more loop makes 50, which must earn exactly one more bronze.
                GameDriver.OnGameThread(() => medals.registerTotalValue(1, MedalData.MedalType.TOTAL_LOOPS));
                Assert.Equal(bronzes + 1, medals.getMedalCount(MedalData.Medal.BRONZE));
            }
        }

        /// <summary>The first use of a thing opens its tutorial message over the game; A closes it.</summary>
        private static void closeTutorial(GameDriver driver)
        {
            // After 30 steps, dialogs are closed with A until none is left. Each round waits 60
            // steps first, so a message that is slow to take input still closes.
            driver.Step(30);
            while (driver.Dialog != null)
            {
                driver.Step(60);
                driver.Press(Buttons.A);
                driver.Step(30);
            }
        }

        [Fact]
        public void JokerOffersStonesBCancelsAndAPlacesTheChosenOne()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                BoardBase board = driver.StartGame(Mode.MARATHON, GameDataBase.Difficulty.EASY);
                Point cursor = GameDriver.Field<Point>(board, "mCurrent");
                BasicStone[,] stones = GameDriver.Field<BasicStone[,]>(board, "mStones");
                BasicStone joker = null;
                GameDriver.OnGameThread(() =>
                {
                    joker = new StraightStone(true, cursor, -1, 0, stones, driver.Game);
                    // setExtra makes the stone under the cursor a joker, and A on it must show the
                    // JokerSelector.
                    joker.setExtra(Extra.ExtraType.JOKER);
                    stones[cursor.X, cursor.Y] = joker;
                });
                driver.Press(Buttons.A);
                Assert.True(driver.Game.JokerSelector.Visible);
                closeTutorial(driver);
                driver.Press(Buttons.B);
                driver.StepUntil(() => !driver.Game.JokerSelector.Visible, 120, "selector slides out");
                // Assert.Same shows that B left the very same joker object in the cell.
                Assert.Same(joker, stones[cursor.X, cursor.Y]);

                // Up and to the right points at the second stone of the six, a corner. The
                // selector takes input once it has slid in.
                driver.Press(Buttons.A);
                driver.Step(60);
                // The stick is held at (1, 0.5) for three steps and released before A picks the
                // stone.
                VirtualController.LeftStick = new Vector2(1, 0.5f);
                driver.Step(3);
                VirtualController.LeftStick = Vector2.Zero;
                driver.Press(Buttons.A);
                // The chosen corner replaces the joker in the cursor cell.
                CornerStone placed = Assert.IsType<CornerStone>(stones[cursor.X, cursor.Y]);
                Assert.Equal(CornerStone.Corner.BOTTOM_LEFT, placed.CornerType);
                driver.StepUntil(() => !driver.Game.JokerSelector.Visible, 120, "selector slides out");
            }
        }

        [Fact]
        public void MarathonIsWonByALoopOfGoldenStones()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                BoardBase board = driver.StartGame(Mode.MARATHON, GameDataBase.Difficulty.EASY);
                BasicStone[,] field = GameDriver.Field<BasicStone[,]>(board, "mStones");
                GameDriver.OnGameThread(() =>
                {
                    KuchibiGame game = driver.Game;
                    // These are the same seeds as in the loop test: 0.1, 0.4, 0.9 and 0.4 give
                    // bottom-right, bottom-left, top-right and bottom-left, and flipping (4, 4)
                    // closes the loop.
                    field[3, 3] = corner(field, game, 3, 3, 0.1);
                    field[4, 3] = corner(field, game, 4, 3, 0.4);
                    field[3, 4] = corner(field, game, 3, 4, 0.9);
                    field[4, 4] = corner(field, game, 4, 4, 0.4);
                    field[4, 5] = straight(field, game, 4, 5, true);
                    // Only the four loop stones are golden; the straight stone at (4, 5) is not.
                    foreach (BasicStone stone in new[] { field[3, 3], field[4, 3], field[3, 4], field[4, 4] })
                        stone.IsGolden = true;
                    typeof(BoardBase).GetField("mCurrent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(board, new Point(4, 4));
                });
                driver.Press(Buttons.A);
                driver.StepUntil(() => board.MyBoardPhase == BoardBase.BoardPhase.GAME_WON, 1200, "game won");
                // After GAME_WON the end confirmation may take up to 1800 steps to appear, and A
                // on it goes back to the menu.
                driver.StepUntil(() => driver.Dialog is KuchibiConfirmDialog, 1800, "end dialog");
                driver.Step(60);
                driver.Press(Buttons.A);
                driver.WaitForDialog<MainDialog>();
                // The won game leaves no game data, so there is nothing to continue.
                Assert.Null(driver.Game.SaveGame.getGameData());
            }
        }
    }
}
