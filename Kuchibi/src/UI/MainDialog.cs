/*
 * Builds and runs the main menu. Its choices depend on Guide.IsTrialMode, and dialogClosed maps
 * the selected index to starting a game, records, help, options, the full-version teaser or
 * quitting. When the first part of the show animation ends, a player display and a medal summary
 * frame appear, and any selection hides them again. draw watches for the trial ending while the
 * menu is open and then drops the unlock entry, which moves the quit entry from index 5 to 4.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using GameLib.Animation;
using GameLib.Net;
using GameLib.UI;
using Kuchibi.UI.Help;

namespace Kuchibi.UI {
    public class MainDialog : Dialog {
        /// <summary>
        /// True while the unlock entry sits at index 4. dialogClosed uses it to tell whether index
        /// 4 means unlock or quit.
        /// </summary>
        private bool mHasTrialModeMenuItem = false;
        private Frame mMedalsDisplay;
        /// <summary>
        /// Set by the show animation's end delegate and cleared when a choice is made. draw shows
        /// the medal frame only while it is true.
        /// </summary>
        private bool mShowMedalsDisplay;

        public MainDialog(KuchibiGame myGame)
            : base(false, myGame) {
            setTitle(Properties.Resources.mainDialog_title);

            // Trial mode has six choices, with unlock at 4 and back-to-arcade at 5. The full game
            // has five, with back-to-arcade at 4.
            if (Guide.IsTrialMode) {
                mHasTrialModeMenuItem = true;
                setChoices(new string[] {
                        Properties.Resources.mainDialog_msg_startGame,
                        Properties.Resources.mainDialog_msg_records,
                        Properties.Resources.mainDialog_msg_helpAndInfos,
                        Properties.Resources.mainDialog_msg_options,
                        Properties.Resources.mainDialog_msg_unlockFullGame,
                        Properties.Resources.mainDialog_msg_backToArcade});
            } else {
                setChoices(new string[] {
                        Properties.Resources.mainDialog_msg_startGame,
                        Properties.Resources.mainDialog_msg_records,
                        Properties.Resources.mainDialog_msg_helpAndInfos,
                        Properties.Resources.mainDialog_msg_options,
                        Properties.Resources.mainDialog_msg_backToArcade});
            }
            setAButtonOption(Properties.Resources.msg_select, 20f);
            calcBoundsAndPositions();
            ((GenericAnimation)((AnimationContainer)mShowAnimation).get(0)).EndDelegate = delegate(float totalProgress) {
                // Runs when the first animation in the show container ends, so the player display
                // and the medal frame appear only after that part of the show animation.
                mMyGame.GameInitComponent.showPlayerDisplay(
                    Anchor.TOP_RIGHT,
                    mMyGame.StandardFont,
                    0.5f,
                    KuchibiGame.DIALOG_TITLE_COLOR,
                    Color.Red,
                    Align.RIGHT,
                    1.0f);
                mShowMedalsDisplay = true;
            };
            // Counts are read once here, so the frame shows the medal totals as they stood when
            // the dialog was built.
            MedalData medalData = mMyGame.SaveGame.MedalData;

            mMedalsDisplay = new Frame(mMyGame);
            mMedalsDisplay.Lines.setTextAttributes(mMyGame.StandardFont, 0.5f, KuchibiGame.DIALOG_TITLE_COLOR, Align.LEFT);
            mMedalsDisplay.Lines.addElem(new GameLib.UI.ImageElem("Images/medals", MedalsDialog.GOLD_SOURCE_RECT, Color.White, mMyGame.Content));
            mMedalsDisplay.Lines.addText(" " + String.Format(Properties.Resources.mainDialogMedalDisplay_msg_gold, medalData.getMedalCount(MedalData.Medal.GOLD)));
            mMedalsDisplay.Lines.addBreak();
            mMedalsDisplay.Lines.addElem(new GameLib.UI.ImageElem("Images/medals", MedalsDialog.SILVER_SOURCE_RECT, Color.White, mMyGame.Content));
            mMedalsDisplay.Lines.addText(" " + String.Format(Properties.Resources.mainDialogMedalDisplay_msg_silver, medalData.getMedalCount(MedalData.Medal.SILVER)));
            mMedalsDisplay.Lines.addBreak();
            mMedalsDisplay.Lines.addElem(new GameLib.UI.ImageElem("Images/medals", MedalsDialog.BRONZE_SOURCE_RECT, Color.White, mMyGame.Content));
            mMedalsDisplay.Lines.addText(" " + String.Format(Properties.Resources.mainDialogMedalDisplay_msg_bronze, medalData.getMedalCount(MedalData.Medal.BRONZE)));
            mMedalsDisplay.Lines.addBreak();
            mMedalsDisplay.Lines.addText(String.Format(Properties.Resources.mainDialogMedalDisplay_msg_total, 28));
            mMedalsDisplay.Anchor = Anchor.BOTTOM_LEFT;
            mMedalsDisplay.calcBoundsAndPositions();
        }

        public override void draw() {
            // Catches an unlock that happens while the menu is open. It removes the unlock entry
            // at index 4, clears the flag so this runs only once, and starts the top score
            // manager.
            if (mHasTrialModeMenuItem && !Guide.IsTrialMode) {
                mHasTrialModeMenuItem = false;
                removeChoice(4);
                ((KuchibiGame)mMyGame).startTopScoreManager();
            }
            base.draw();
            if (mShowMedalsDisplay) {
                mMedalsDisplay.draw();
            }
        }

        protected override void selectionButtonPressed(bool backChoice) {
            base.selectionButtonPressed(backChoice);
            // Any choice removes the player display and the medal frame before the dialog closes.
            mMyGame.GameInitComponent.hidePlayerDisplay();
            mShowMedalsDisplay = false;
        }

        protected override void dialogClosed(int selectedIndex) {
            switch (selectedIndex) {
                case 0:
                    // On a first visit the player is offered a direct start. Whatever the answer,
                    // FirstVisit is cleared so the question isn't asked again.
                    if (mMyGame.SaveGame.FirstVisit) {
                        mMyGame.Dialogs.showDialog(new KuchibiYesNoDialog(
                                Properties.Resources.firstVisitModeQuestionDialog_title,
                                Properties.Resources.firstVisitModeQuestionDialog_msg,
                                0,
                                Properties.Resources.firstVisitModeQuestionDialog_yes,
                                Properties.Resources.firstVisitModeQuestionDialog_no,
                                false,
                                mMyGame,
                            delegate(bool yesChoice) {
                                mMyGame.SaveGame.FirstVisit = false;
                                if (yesChoice) {
                                    // Yes starts an easy marathon game and goes straight to play;
                                    // no goes to mode selection.
                                    mMyGame.Mode = Mode.MARATHON;
                                    mMyGame.SaveGame.startNewGame(GameDataBase.Difficulty.EASY);
                                    mMyGame.switchPhase(Phase.PLAY);
                                } else {
                                    mMyGame.switchPhase(Phase.SELECT_GAME_MODE);
                                }
                            }));
                    } else {
                        mMyGame.switchPhase(Phase.SELECT_GAME_MODE);
                    }
                    break;
                case 1:
                    mMyGame.Dialogs.showDialog(new HighscoresAndMedalsDialog(mMyGame));
                    break;
                case 2:
                    mMyGame.Dialogs.showDialog(new HelpDialog(false, mMyGame));
                    break;
                case 3:
                    mMyGame.Dialogs.showDialog(new OptionsDialog(false, mMyGame));
                    break;
                case 4:
                    // Index 4 is quit in the full game and unlock in trial mode. Once draw has
                    // removed the unlock entry, the flag is false and 4 quits.
                    if (!mHasTrialModeMenuItem) {
                        exitGame();
                    } else {
                        mMyGame.Dialogs.showDialog(new FullVersionTeaserDialog(
                            Properties.Resources.fullVersionTeaserDialog_msg_introTrialGameOnly,
                            Properties.Resources.fullVersionTeaserDialog_msg_unlockNowIntro,
                            Properties.Resources.msg_back,
                            mMyGame,
                            null));
                    }
                    break;
                // Only reachable in trial mode, where back-to-arcade is index 5.
                case 5:
                    exitGame();
                    break;
            }
        }

        private void exitGame() {
            // Asks for confirmation. On yes the top score manager is stopped first, and the exit
            // is requested only from its completion callback, to happen after saving completes.
            mMyGame.Dialogs.showDialog(new KuchibiYesNoDialog(
                Properties.Resources.reallyQuit_title,
                false,
                mMyGame,
                delegate(bool yesChoice) {
                    if (yesChoice) {
                        mMyGame.TopScoreManager.stop(delegate() {
                            mMyGame.SaveWorker.exitGameAfterSaveComplete();
                        });

                    }
                }));
        }
    }
}
