/*
 * Offers six help topics. Choosing one opens a HelpPage for the matching resource name, passing
 * the opaque-background flag as that page's game-in-progress flag, and any other result closes the
 * dialog. In that case HelpPage later calls setDelayTimer on this dialog once the page closes.
 */
using GameLib;

using Kuchibi.Properties;

namespace Kuchibi.UI.Help
{
    public class HowToPlayDialog : Dialog
    {
        private bool mOpaqueBackground;

        public HowToPlayDialog(bool opaqueBackground, KuchibiGame myGame)
            : base(opaqueBackground, myGame)
        {
            // Kept so each HelpPage opened from here knows whether it runs over a game.
            mOpaqueBackground = opaqueBackground;
            setTitle(Resources.howToPlaySelectDialog_title);
            // The order of these choices must match the case indices in dialogClosed.
            setChoices(Resources.howToPlaySelectDialog_msg_basics, 
                Resources.howToPlaySelectDialog_msg_extras, 
                Resources.howToPlaySelectDialog_msg_marathon, 
                Resources.howToPlaySelectDialog_msg_timer, 
                Resources.howToPlaySelectDialog_msg_survival, 
                Resources.howToPlaySelectDialog_msg_scramble);
            setAandBButtonOptions(Resources.msg_select, Resources.msg_back, 20f, 50f);
            calcBoundsAndPositions();
        }

        protected override void dialogClosed(int selectedIndex)
        {
            // Indexes 0 to 5 map to the topics in choice order. Any other index, such as backing
            // out, hides this dialog.
            switch (selectedIndex)
            {
                case 0:
                    mMyGame.Dialogs.showDialog(new HelpPage("theBasics", mOpaqueBackground, mMyGame));
                    break;
                case 1:
                    mMyGame.Dialogs.showDialog(new HelpPage("theExtras", mOpaqueBackground, mMyGame));
                    break;
                case 2:
                    mMyGame.Dialogs.showDialog(new HelpPage("marathon", mOpaqueBackground, mMyGame));
                    break;
                case 3:
                    mMyGame.Dialogs.showDialog(new HelpPage("timer", mOpaqueBackground, mMyGame));
                    break;
                case 4:
                    mMyGame.Dialogs.showDialog(new HelpPage("survival", mOpaqueBackground, mMyGame));
                    break;
                case 5:
                    mMyGame.Dialogs.showDialog(new HelpPage("scramble", mOpaqueBackground, mMyGame));
                    break;
                default:
                    mMyGame.Dialogs.hideCurrentDialog();
                    break;
            }
        }
    }
}
