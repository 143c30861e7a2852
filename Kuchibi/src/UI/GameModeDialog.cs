/*
 * Menu that lets the player pick one of four game modes. It then either starts difficulty
 * selection or, when saved data exists, asks whether to continue it. The order of choices in the
 * constructor must match the index switch in dialogClosed.
 */
using Microsoft.Xna.Framework;
using GameLib.UI;

namespace Kuchibi.UI
{
    public class GameModeDialog : Dialog
    {
        public GameModeDialog(KuchibiGame myGame)
            : base(false, myGame)
        {
            setTitle(Properties.Resources.gameModeDialog_title);
            setChoices(new string[] {
                Properties.Resources.gameModeDialog_msg_marathon,
                Properties.Resources.gameModeDialog_msg_timer,
                Properties.Resources.gameModeDialog_msg_survival,
                Properties.Resources.gameModeDialog_msg_scramble });
            setAandBButtonOptions(
                Properties.Resources.msg_select,
                Properties.Resources.msg_back,
                20,
                50);
            calcBoundsAndPositions();
        }

        protected override void dialogClosed(int selectedIndex)
        {
            // Indices follow the order of the choices. Any other index goes back to the main menu.
            switch (selectedIndex)
            {
                case 0:
                    modeSelected(Mode.MARATHON);
                    break;
                case 1:
                    modeSelected(Mode.TIMER);
                    break;
                case 2:
                    modeSelected(Mode.SURVIVAL);
                    break;
                case 3:
                    modeSelected(Mode.SCRAMBLE);
                    break;
                default:
                    mMyGame.switchPhase(Phase.MAIN_MENU);
                    break;
            }
        }
        private void modeSelected(Mode mode)
        {
	        // The mode is set before the saved data is read and before the title text is built
	        // from getTextForCurrentMode.
	        mMyGame.Mode = mode;

            GameDataBase data = mMyGame.SaveGame.getGameData();
            // Without saved data there is nothing to continue, so the player goes straight to
            // choosing a difficulty.
            if (data == null)
            {
                mMyGame.switchPhase(Phase.SELECT_DIFFICULTY);
                return;
            }
            KuchibiYesNoDialog dlg = new KuchibiYesNoDialog(
                string.Format(Kuchibi.Properties.Resources.savedGameFound_title, mMyGame.getTextForCurrentMode()),
                Properties.Resources.savedGameFound_subtitle,
                0,
                Properties.Resources.savedGameFound_msg_continue,
                Properties.Resources.savedGameFound_msg_new,
                false,
                mMyGame,
                delegate(bool yesChoice)
                {
                    // Continue resumes play, while starting new goes to difficulty selection.
                    if (yesChoice)
                    {
                        mMyGame.switchPhase(Phase.PLAY);
                    }
                    else
                    {
                        mMyGame.switchPhase(Phase.SELECT_DIFFICULTY);
                    }
                });
            mMyGame.Dialogs.showDialog(dlg);
        }
    }
}
