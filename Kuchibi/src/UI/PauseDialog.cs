/*
 * Pause menu offering main menu, new game, help and options, plus an unlock-full-game item in
 * trial mode. dialogClosed maps each choice index to an action; for any other index it unpauses
 * and hides itself. If the game leaves trial mode while this dialog exists, draw removes the
 * unlock item once and starts the top-score manager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Kuchibi.UI.Help;

namespace Kuchibi.UI
{
    public class PauseDialog : Dialog
    {
        public PauseDialog(KuchibiGame myGame)
            : base(true, myGame)
        {
            setTitle(Properties.Resources.pauseDialog_title);
            // Trial mode is checked once, at construction. The flag lets draw notice later if the
            // game has been unlocked.
            if (Guide.IsTrialMode)
            {
                mHasTrialModeMenuItem = true;
                setChoices(new string[] {
                                             Properties.Resources.pauseDialog_msg_backToMain,
                                             Properties.Resources.pauseDialog_msg_newGame,
                                             Properties.Resources.pauseDialog_msg_help,
                                             Properties.Resources.pauseDialog_msg_options,
                                             Properties.Resources.pauseDialog_msg_unlockFullGame
                                         });
            }
            else
            {

                setChoices(new string[] {
                                             Properties.Resources.pauseDialog_msg_backToMain,
                                             Properties.Resources.pauseDialog_msg_newGame,
                                             Properties.Resources.pauseDialog_msg_help,
                                             Properties.Resources.pauseDialog_msg_options
                                         });
            }
            setAandBButtonOptions(
                Properties.Resources.msg_select,
                Properties.Resources.msg_back,
                20,
                50);
	        mStartButton = GameLib.GamePad.ButtonControl.getControl(GameLib.GamePad.ButtonControl.Bt.START);
            calcBoundsAndPositions();
        }
        protected override bool handleAdditionalUpdateLogic(GamePadState pad, float elapsedSeconds)
        {
            // START is handled as selectionButtonPressed(true), and returning true reports the
            // input as handled.
            if (mStartButton.isTriggered(pad, elapsedSeconds))
            {
                selectionButtonPressed(true);
                return true;
            }
            return false;
        }

        public override void draw()
        {
            // Runs once, because clearing the flag stops repeat removals. Removing index 4, the
            // last choice, leaves indices 0 to 3 unchanged, so dialogClosed still maps them
            // correctly.
            if (mHasTrialModeMenuItem && !Guide.IsTrialMode)
            {
                mHasTrialModeMenuItem = false;
                removeChoice(4);
                mMyGame.startTopScoreManager();
            }
            base.draw();
        }
        protected override void dialogClosed(int selectedIndex)
        {
	        switch(selectedIndex)
            {
		    case 0:
			    // back to main menu
                mMyGame.backToMainMenu();
                break;
		    case 1:
			    // new game
			    mMyGame.getBoard().saveGame();
                mMyGame.unpauseGame();
			    mMyGame.switchPhase(Phase.SELECT_GAME_MODE);
			    break;

            case 2:
			    // help
                HelpDialog helpDialog = new HelpDialog(true, mMyGame);
                mMyGame.Dialogs.showDialog(helpDialog);
			    break;
		    case 3:
            {
			    // options
                OptionsDialog optionsDialog = new OptionsDialog(true, mMyGame);
                mMyGame.Dialogs.showDialog(optionsDialog);
			    break;
                    }
            // Index 4 can only be chosen while the trial item is still in the list.
            case 4:
                {
                    FullVersionTeaserDialog dlg = new FullVersionTeaserDialog(
                        Properties.Resources.fullVersionTeaserDialog_msg_introTrialGameOnly,
                        Properties.Resources.fullVersionTeaserDialog_msg_unlockNowIntro,
                        Properties.Resources.msg_back,
                        mMyGame,
                        null);
                    mMyGame.Dialogs.showDialog(dlg);
                }
    		    break;
		    default:
			    // unpause game
                mMyGame.unpauseGame();
                mMyGame.Dialogs.hideCurrentDialog();
			    break;
	        }
        }

        bool mHasTrialModeMenuItem = false;
        GameLib.GamePad.ButtonControl mStartButton;
    }
}
