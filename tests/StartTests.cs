/*
 * Starts the game from scratch through a GameDriver, waits for the screen that asks for Start,
 * then drives it to the main menu. It checks that the player and save data were loaded. Both
 * elapsed times go to the test output.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;

namespace Kuchibi.Tests
{
    public class StartTests
    {
        private readonly ITestOutputHelper mOutput;

        public StartTests(ITestOutputHelper output) { mOutput = output; }

        [Fact]
        public void StartReachesMainMenuAndLoadsPlayerData()
        {
            Stopwatch watch = Stopwatch.StartNew();
            using (GameDriver driver = new GameDriver())
            {
                driver.StepUntil(() => driver.InitState == GameLib.GameInitComponent.MainThreadAction.DETECT_PLAYER, 2000, "press Start");
                mOutput.WriteLine("press start after " + watch.ElapsedMilliseconds + " ms");
                driver.ToMainMenu();
                mOutput.WriteLine("main menu after " + watch.ElapsedMilliseconds + " ms");
                Assert.Equal(Phase.MAIN_MENU, driver.Game.Phase);
                // The detected player's gamertag must equal the operating system user name.
                Assert.Equal(System.Environment.UserName, driver.Game.GameInitComponent.Gamertag);
                Assert.NotNull(driver.Game.SaveGame);
                Assert.True(Directory.Exists(driver.SaveFolder));
            }
        }
    }
}
