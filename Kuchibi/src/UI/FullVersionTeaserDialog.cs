/*
 * Shows a modal full-version teaser with a title, unlock text, teaser notes, X and B choice lines,
 * and a full-screen background. Each update, X opens the marketplace if the player can buy online
 * content; otherwise it queues an error message box and leaves the dialog open. B or Back closes
 * with choice 1. closeDialog hides the current dialog, plays the select sound and passes the
 * choice (0 after the marketplace path, 1 otherwise) to the optional delegate.
 */
using GameLib.GamePad;
using GameLib.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Kuchibi.UI
{
	public class FullVersionTeaserDialog : Dialog2DBase
	{
		private KuchibiGame mMyGame;
		private ButtonControl mBButton = ButtonControl.getControl(ButtonControl.Bt.B);
		private ButtonControl mXButton;
		private ButtonControl mBackButton = ButtonControl.getControl(ButtonControl.Bt.BACK);
		private FullVersionTeaserDialogClosedDelegate mClosedDelegate;

		public FullVersionTeaserDialog(
			string title,
			string unlockText,
			string bButtonChoice,
			KuchibiGame myGame,
			FullVersionTeaserDialogClosedDelegate closedDelegate
		) : base("Menu Select", myGame)
		{
			mMyGame = myGame;
			mClosedDelegate = closedDelegate;

			mPadding = 30;
			Anchor = Anchor.CENTER;
			mLines.setTextAttributes(myGame.StandardFont, KuchibiGame.DIALOG_TITLE_COLOR);
			mLines.addText(title);
			mLines.addVertPadding(20);

			mLines.setTextAttributes(myGame.StandardFont, KuchibiGame.TEXT_COLOR);
			mLines.addText(unlockText);
			mLines.addVertPadding(20);

			mLines.setTextAttributes(myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			mLines.addText(Properties.Resources.fullVersionTeaserDialog_msg_teaser);
			mLines.addBreak();
			mLines.setTextAttributes(myGame.SmallFont, 0.75f, KuchibiGame.TEXT_COLOR);
			mLines.addText(Properties.Resources.fullVersionTeaserDialog_msg_onlineRequiresGold);
			mLines.addVertPadding(30);

			mXButton = ButtonControl.getControl(ButtonControl.Bt.X);
			mLines.setTextAttributes(myGame.SmallFont, Color.White);
			mLines.addText('\u0082' + " ");
			mLines.setTextAttributes(myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			mLines.addText(Properties.Resources.fullVersionTeaserDialog_msg_unlockFullGame);
			mLines.addBreak();

			mLines.setTextAttributes(myGame.SmallFont, Color.White);
			mLines.addText('\u0081' + " ");
			mLines.setTextAttributes(myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			mLines.addText(bButtonChoice);

			// Computes bounds from all lines added above, so it must follow the last addText.
			calcBoundsAndPositions();

			// background image
			Background = new GameLib.UI.UIBackground("Images/trial teaser screen", Color.White, 0, myGame.Content);
			Background.setDestination(new Vector2(0, -1), new Vector2(1280, 721));
		}

		public override void update(GamePadState pad, float elapsedSeconds)
		{
			base.update(pad, elapsedSeconds);

			// X is checked first; through the else-if, B and Back are ignored in any frame where X
			// fired.
			if (mXButton != null
			&&  mXButton.isTriggered(pad, elapsedSeconds))
			{
				// When the player cannot purchase, the dialog stays open and only a message box is
				// queued.
				if (GameLib.Util.canPurchaseOnlineContent(mMyGame.GameInitComponent.Player))
				{
					// Closing first means the delegate gets choice 0 before the marketplace guide
					// opens.
					closeDialog(0);
					Guide.ShowMarketplace(mMyGame.PlayerIndex);
				}
				else
				{
					mMyGame.MessageBoxQueue.addMessage(
						Properties.Resources.fullVersionUnableToUnlockDialog_title,
						Properties.Resources.fullVersionUnableToUnlockDialog_msg,
						GameLib.UI.MessageBoxQueue.OK_BUTTON,
						0,
						GameLib.UI.MessageBoxQueue.Icon.EXCLAMATION,
						null,
						null
					);
				}
			}
			else if (mBButton.isTriggered(pad, elapsedSeconds)
			     ||  mBackButton.isTriggered(pad, elapsedSeconds))
			{
				closeDialog(1);
			}
		}

		private void closeDialog(int selectedChoice)
		{
			// Hides whichever dialog is current, which is assumed to be this one while it receives
			// input.
			mMyGame.Dialogs.hideCurrentDialog();
			mMyGame.SoundBank.PlayCue(mSelectSoundName);
			if (mClosedDelegate != null)
			{
				mClosedDelegate(selectedChoice);
			}
		}
	}
}
