/*
 * Drives the game from its start through the main menu and its submenus with a GameDriver: buttons
 * are pressed and the stick moved, and then dialogs, game state and saved files are checked.
 * Several tests run a first driver, keep its save folder, and open a second driver on that folder
 * to check what was saved and loaded back. Direct changes to game objects go through
 * GameDriver.OnGameThread. The constants give main-menu indices.
 */
using System.IO;
using GameLib;
using Kuchibi.UI;
using Kuchibi.UI.Help;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Kuchibi.Tests
{
    /// <summary>The start and the menus, driven from the program's start through the controller stand-in.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Main-menu indices passed to Choose and Select; the quit test selects index 5, which has
        /// no named constant here.
        /// </summary>
        private const int START_GAME = 0, RECORDS = 1, HELP = 2, OPTIONS = 3;

        [Fact]
        public void ZoomDefinedAtFirstStartIsSavedAndNotAskedAgain()
        {
            string folder;
            using (GameDriver first = new GameDriver())
            {
                // On a first start the game waits for a player to press Start, then moves on to
                // defining the picture size.
                first.StepUntil(() => first.InitState == GameInitComponent.MainThreadAction.DETECT_PLAYER, 2000, "press Start");
                first.Press(Buttons.Start);
                first.StepUntil(() => first.InitState == GameInitComponent.MainThreadAction.SET_TITLE_SAFE_ZOOM, 600, "zoom definition");
                first.Step(10);
                // The definition starts at the smallest picture; up enlarges it one step at a time.
                first.Stick(new Vector2(0, 1));
                first.Stick(new Vector2(0, 1));
                first.Press(Buttons.A);
                first.WaitForDialog<MainDialog>();
                // The factor is read only after A has confirmed it and the main menu is showing.
                Assert.Equal(GameInitComponent.MAX_TITLE_SAFE_ZOOM - 2, first.Game.GameInitComponent.OptionsData.TitleSafeZoomFactor);
                // KeepSaveFolder is set before the using block ends, so that SaveFolder can still
                // be opened by path after the first driver is disposed.
                first.KeepSaveFolder = true;
                folder = first.SaveFolder;
            }
            // An unreadable file of the shared container is made anew; the options beside it stay.
            string options = Directory.GetFiles(folder, "optionsdata.sav", SearchOption.AllDirectories)[0];
            string gameData = Path.Combine(Path.GetDirectoryName(options), "gamedata.sav");
            // Three bytes replace gamedata.sav so it cannot be read as a save. After the second
            // start its length must exceed 16 bytes, which shows it was written again.
            File.WriteAllBytes(gameData, new byte[] { 1, 2, 3 });
            using (GameDriver second = new GameDriver(folder))
            {
                second.ToMainMenu();
                // The second driver reaches the main menu and reads the same factor, so the
                // options file survived the damaged game data next to it.
                Assert.Equal(GameInitComponent.MAX_TITLE_SAFE_ZOOM - 2, second.Game.GameInitComponent.OptionsData.TitleSafeZoomFactor);
                Assert.True(File.Exists(options));
                Assert.True(new FileInfo(gameData).Length > 16);
            }
        }

        [Fact]
        public void BackOnMainMenuReturnsToPressStart()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                // Back on the main menu returns to the START phase with no dialog open, and the
                // init state goes back to waiting for a player to press Start.
                driver.Press(Buttons.Back);
                driver.StepUntil(() => driver.InitState == GameInitComponent.MainThreadAction.DETECT_PLAYER, 600, "press Start again");
                Assert.Equal(Phase.START, driver.Game.Phase);
                Assert.Null(driver.Dialog);
            }
        }

        [Fact]
        public void SignOutReturnsToPressStartAndStartSignsInAgain()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                // The sign-out runs through OnGameThread, as every direct change to game state in
                // these tests does.
                GameDriver.OnGameThread(() => SignedInGamer.SignOut());
                driver.StepUntil(() => driver.InitState == GameInitComponent.MainThreadAction.DETECT_PLAYER, 600, "press Start again");
                Assert.Null(SignedInGamer.SignedInGamers[PlayerIndex.One]);
                // Start without a profile opens the Guide's sign-in, which signs the profile in again.
                driver.ToMainMenu();
                // After signing in again, the gamertag equals the operating-system user name,
                // which is the name the sign-in gives the profile.
                Assert.Equal(System.Environment.UserName, driver.Game.GameInitComponent.Gamertag);
            }
        }

        [Fact]
        public void OptionsAreAppliedAndSaved()
        {
            string folder;
            using (GameDriver first = new GameDriver())
            {
                first.ToMainMenu();
                first.Choose(OPTIONS);
                first.WaitForDialog<OptionsDialog>();
                // Sound volume: one step down from the default, heard at once.
                first.Press(Buttons.A);
                first.WaitForDialog<VolumeDialog.SoundFX>();
                first.Stick(new Vector2(-1, 0));
                // One push left gives volume index 5, and it is read from Background before the
                // dialog closes, so the change takes effect without closing the dialog.
                Assert.Equal(Util.volumeIndexToValue(5), first.Game.Background.SoundFXVolume);
                first.Press(Buttons.B);
                first.WaitForDialog<OptionsDialog>();
                // Vibration off and colour-blind mode on, each kept when its dialog closes.
                first.Choose(2);
                first.WaitForDialog<VibrationDialog>();
                first.Stick(new Vector2(1, 0));
                first.Press(Buttons.B);
                first.WaitForDialog<OptionsDialog>();
                first.Choose(2);
                first.WaitForDialog<ColorBlindDialog>();
                first.Stick(new Vector2(1, 0));
                first.Press(Buttons.B);
                first.WaitForDialog<OptionsDialog>();
                // Both flags are read from SaveGame after each dialog has been closed with B, so
                // each dialog has written its value by then.
                Assert.False(first.Game.SaveGame.VibrationActive);
                Assert.True(first.Game.SaveGame.ColorBlindActive);
                // Tell a friend opens the Guide's message screen.
                first.Choose(1);
                first.StepUntil(() => Guide.IsVisible, 120, "compose message");
                first.WaitForDialog<OptionsDialog>();
                // The picture size is defined again: one step larger, confirmed with A.
                first.Select(3);
                first.StepUntil(() => first.InitState == GameInitComponent.MainThreadAction.SET_TITLE_SAFE_ZOOM, 120, "zoom definition");
                first.Step(10);
                first.Stick(new Vector2(0, 1));
                first.Press(Buttons.A);
                first.StepUntil(() => first.InitState == GameInitComponent.MainThreadAction.INIT_COMPLETE, 120, "zoom defined");
                first.WaitForDialog<OptionsDialog>();
                // Waits for the save worker to finish, so the new values are in the folder before
                // it is passed to the second driver.
                first.StepUntil(() => !first.Game.SaveWorker.isSavingActive(), 300, "saved");
                // B closes the options back to the main menu.
                first.Press(Buttons.B);
                first.WaitForDialog<MainDialog>();
                first.KeepSaveFolder = true;
                folder = first.SaveFolder;
            }
            // The second driver opens the kept folder. The volume is checked both in SaveGame and
            // in Background, which shows the loaded value was also applied to the sound.
            using (GameDriver second = new GameDriver(folder))
            {
                second.ToMainMenu();
                Assert.Equal(Util.volumeIndexToValue(5), second.Game.SaveGame.SoundFXVolume);
                Assert.Equal(Util.volumeIndexToValue(5), second.Game.Background.SoundFXVolume);
                Assert.False(second.Game.SaveGame.VibrationActive);
                Assert.True(second.Game.SaveGame.ColorBlindActive);
                // The second driver loads the factor from the options file.
                Assert.Equal(GameInitComponent.MAX_TITLE_SAFE_ZOOM - 1, second.Game.GameInitComponent.OptionsData.TitleSafeZoomFactor);
            }
        }

        [Fact]
        public void HelpShowsHowToPlayPagesControlsCreditsAndMoreGames()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                driver.Select(HELP);
                driver.WaitForDialog<HelpDialog>();
                driver.Select(0);
                driver.WaitForDialog<HowToPlayDialog>();
                driver.Select(0);
                // WaitForDialog returns the dialog it waited for, and here that dialog's PageCount
                // is read.
                HelpPage page = driver.WaitForDialog<HelpPage>();
                // The basics have seven numbered pages in the resources; right turns to the next.
                Assert.Equal(7, page.PageCount);
                driver.Stick(new Vector2(1, 0));
                // mCurrentPageIndex is a private field of GameLib.UI.PagedDialog, read by
                // reflection. After one push right its value is 1.
                Assert.Equal(1, typeof(GameLib.UI.PagedDialog).GetField("mCurrentPageIndex",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page));
                driver.Press(Buttons.B);
                driver.WaitForDialog<HowToPlayDialog>();
                driver.Press(Buttons.B);
                driver.WaitForDialog<HelpDialog>();
                driver.Select(1);
                driver.WaitForDialog<ControlsDialog>();
                driver.Press(Buttons.B);
                driver.WaitForDialog<HelpDialog>();
                // The credits scroll through their fade effect, drawn into a render target.
                driver.Select(2);
                driver.WaitForDialog<CreditsDialog>();
                // The credits run for sixty steps before B closes them.
                driver.Step(60);
                driver.Press(Buttons.B);
                driver.WaitForDialog<HelpDialog>();
                driver.Select(3);
                driver.WaitForDialog<MoreGamesDialog>();
                driver.Press(Buttons.B);
                driver.WaitForDialog<HelpDialog>();
                // A background changed again while the last one still slides out keeps only its own six layers and the title.
                GameDriver.OnGameThread(() =>
                {
                    // Both calls run inside one OnGameThread call, so no step passes between them.
                    // The sprite count is checked 90 steps later.
                    driver.Game.Background.setMainBackground(false, true);
                    driver.Game.Background.setMainBackground(true, false);
                });
                driver.Step(90);
                Assert.Equal(7, driver.Game.Background.getSpriteCount());
            }
        }

        [Fact]
        public void RecordsOfferTheTeaserInTrialAndTheListsInTheFullGame()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToMainMenu();
                driver.Select(RECORDS);
                driver.WaitForDialog<HighscoresAndMedalsDialog>();
                driver.Select(0);
                MedalsDialog medals = driver.WaitForDialog<MedalsDialog>();
                // Down moves the highlight to the next category.
                driver.Stick(new Vector2(0, -1));
                // GameDriver.Field reads the private mCurrentSelectedIndex. One push down from the
                // first category gives 1.
                Assert.Equal(1, GameDriver.Field<int>(medals, "mCurrentSelectedIndex"));
                driver.Press(Buttons.B);
                driver.WaitForDialog<HighscoresAndMedalsDialog>();
                // In the trial, top scores open the teaser; its unlock asks the marketplace, which
                // sells nothing here.
                driver.Select(1);
                driver.WaitForDialog<FullVersionTeaserDialog>();
                // X is pressed and released directly on VirtualController around the wait, so it
                // stays down until the marketplace is visible.
                VirtualController.press(Buttons.X);
                driver.StepUntil(() => Guide.IsVisible, 60, "marketplace");
                VirtualController.release(Buttons.X);
                driver.WaitForDialog<HighscoresAndMedalsDialog>();
                // Trial mode is unchanged once the Guide has closed.
                Assert.True(Guide.IsTrialMode);
                driver.Select(2);
                driver.WaitForDialog<FullVersionTeaserDialog>();
                driver.Press(Buttons.B);
                driver.WaitForDialog<HighscoresAndMedalsDialog>();
                // The full game (a test's own call) opens the lists.
                Guide.SimulateTrialMode = false;
                try
                {
                    driver.Select(1);
                    driver.WaitForDialog<TopScoresDialog>();
                    driver.Press(Buttons.B);
                    driver.WaitForDialog<HighscoresAndMedalsDialog>();
                    driver.Select(2);
                    driver.WaitForDialog<HighscoresDialog>();
                    driver.Press(Buttons.B);
                    driver.WaitForDialog<HighscoresAndMedalsDialog>();
                    // B closes the records back to the main menu.
                    driver.Press(Buttons.B);
                    driver.WaitForDialog<MainDialog>();
                }
                finally
                {
                    Guide.SimulateTrialMode = true;
                }
            }
        }

        [Fact]
        public void QuitAsksThenExitsAfterSaving()
        {
            using (GameDriver driver = new GameDriver())
            {
                bool exiting = false;
                // The handler is attached before the menu is reached, so the flag records the
                // Exiting event raised after A confirms the quit.
                driver.Game.Exiting += delegate { exiting = true; };
                driver.ToMainMenu();
                // Index 5 opens the yes/no question, and A answers yes.
                driver.Select(5);
                driver.WaitForDialog<KuchibiYesNoDialog>();
                driver.Press(Buttons.A);
                driver.StepUntil(() => exiting, 600, "game exits");
                // Both asserts run after Exiting was raised. At that point no save is active and
                // the top-score sync manager is in STOPPED.
                Assert.False(driver.Game.SaveWorker.isSavingActive());
                Assert.Equal(OnlineDataSyncManager_State_Stopped, driver.Game.TopScoreManager.MyState);
            }
        }

        /// <summary>
        /// Gives the STOPPED state a short name for the quit test's assertion.
        /// </summary>
        private const GameLib.Net.OnlineDataSyncManager.State OnlineDataSyncManager_State_Stopped = GameLib.Net.OnlineDataSyncManager.State.STOPPED;
    }
}
