using System;
using Kuchibi.Stones;
using Kuchibi.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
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
    }
}
