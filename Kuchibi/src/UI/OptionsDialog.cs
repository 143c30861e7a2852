/*
 * Builds the options menu, adding a tell-a-friend entry only when the current player can send
 * friend messages. It routes the chosen row to the volume, vibration or color-blind dialogs, to
 * the zoom definition, or to the compose-message guide. The opaque-background flag is kept so
 * every sub-dialog opened here uses the same background setting.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using GameLib;
using GameLib.UI;
using GameLib.GamePad;
using Kuchibi;
using Kuchibi.UI;

namespace Kuchibi.UI
{
	/// <summary>Dialog that allows the player to set game options</summary>
	public class OptionsDialog : Dialog
	{
		private bool mOpaqueBackground;
		private bool mHasTellAFriendOption;
		
		
		//--------------------------------------------------------------------------
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		//--------------------------------------------------------------------------
		public OptionsDialog(bool opaqueBackground, KuchibiGame myGame) : base(opaqueBackground, myGame)
		{
			mOpaqueBackground = opaqueBackground;
			// Computed once at construction; both the choice list and the meaning of index 5
			// depend on it. Tell-a-friend is last, so indices 0 to 4 mean the same in both lists.
			mHasTellAFriendOption = Util.canSendFriendMessage(mMyGame.GameInitComponent.Player);

			setTitle(Properties.Resources.optionsDialog_title);

			if(mHasTellAFriendOption)
			{
				setChoices(new string[]
				{
					Properties.Resources.optionsDialog_msg_soundFXVolume,
					Properties.Resources.optionsDialog_msg_musicVolume,
					Properties.Resources.optionsDialog_msg_vibration,
					Properties.Resources.optionsDialog_msg_defineZoom,
					Properties.Resources.optionsDialog_msg_colorBlindMode,
					Properties.Resources.optionsDialog_msg_tellAFriend,
				});
			}
			else
			{
				setChoices(new string[]
				{
					Properties.Resources.optionsDialog_msg_soundFXVolume,
					Properties.Resources.optionsDialog_msg_musicVolume,
					Properties.Resources.optionsDialog_msg_vibration,
					Properties.Resources.optionsDialog_msg_defineZoom,
					Properties.Resources.optionsDialog_msg_colorBlindMode,
				});
			}
			
			setAandBButtonOptions(
				Properties.Resources.msg_select,
				Properties.Resources.msg_back,
				20, 50);

			calcBoundsAndPositions();
		}


		//--------------------------------------------------------------------------
		protected override void dialogClosed(int selectedIndex)
		{
			switch (selectedIndex)
			{
				case 0:
					VolumeDialog vd = new VolumeDialog.SoundFX(mOpaqueBackground, mMyGame);
					mMyGame.Dialogs.showDialog(vd);
					break;

				case 1:
					VolumeDialog vd2 = new VolumeDialog.Music(mOpaqueBackground, mMyGame);
					mMyGame.Dialogs.showDialog(vd2);
					break;

				//vibration
				case 2:
					VibrationDialog vd3 = new VibrationDialog(mOpaqueBackground, mMyGame);
					mMyGame.Dialogs.showDialog(vd3);
					break;

				//define zoom size
				case 3:
					mMyGame.GameInitComponent.startTitleSafeZoomDefinition(true);
					// Unlike the cases that push a sub-dialog, the zoom definition restarts this
					// dialog's own show animation afterwards; the tell-a-friend case does the
					// same.
					mShowAnimation.start();
					break;

				//color blind mode
				case 4:
					ColorBlindDialog cd = new ColorBlindDialog(mOpaqueBackground, mMyGame);
					mMyGame.Dialogs.showDialog(cd);
					break;

				//tell a friend
				case 5:
					// Index 5 can only arrive when mHasTellAFriendOption was true, since otherwise
					// the list has five rows. The null argument passes no recipients.
					Guide.ShowComposeMessage(mMyGame.PlayerIndex, Properties.Resources.optionsDialog_msg_tellAFriendText, null);
					mShowAnimation.start();
					break;

				//cancel dialog
				default:
					// Any other index, including cancel, closes the options menu.
					mMyGame.Dialogs.hideCurrentDialog();
					break;
			}
		}
	}
}
