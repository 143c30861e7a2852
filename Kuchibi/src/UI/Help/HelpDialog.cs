/*
 * Shows the help menu with four choices and opens the chosen sub-dialog when this dialog closes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GameLib.UI;

using Kuchibi.Properties;

namespace Kuchibi.UI.Help
{
	public class HelpDialog : Dialog
	{
		/// <summary>
		/// Kept so that sub-dialogs opened from this menu use the same background style.
		/// </summary>
		private bool mOpaqueBackground;

		public HelpDialog(bool opaqueBackground, KuchibiGame myGame)
			: base(opaqueBackground, myGame)
		{
			mOpaqueBackground = opaqueBackground;

			setTitle(Resources.helpDialog_title);
			setChoices(new string[] { Resources.helpDialog_msg_howToPlay, Resources.helpDialog_msg_controls,
				Resources.helpDialog_msg_credits, Resources.helpDialog_msg_moreGames });

			setAandBButtonOptions(Resources.msg_select, Resources.msg_back, 20f, 50f);

			calcBoundsAndPositions();
		}

		protected override void dialogClosed(int selectedIndex)
		{
			// Indexes follow the order given to setChoices. The background flag goes to every
			// sub-dialog except credits, and any other index closes the current dialog.
			switch (selectedIndex)
			{
				case 0:
					mMyGame.Dialogs.showDialog(new HowToPlayDialog(mOpaqueBackground, mMyGame));
					break;

				case 1:
					mMyGame.Dialogs.showDialog(new ControlsDialog(mOpaqueBackground, mMyGame));
					break;

				case 2:
					mMyGame.Dialogs.showDialog(new CreditsDialog(mMyGame));
					break;

				case 3:
					mMyGame.Dialogs.showDialog(new MoreGamesDialog(mOpaqueBackground, mMyGame));
					break;

				default:
					mMyGame.Dialogs.hideCurrentDialog();
					break;
			}
		}
	}
}
