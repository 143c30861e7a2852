/*
 * Shows the controller-layout help page, with an image carrying labelled captions. When opened
 * during a game, B and Back are ignored and the back strip stays hidden for one second. Showing
 * the dialog moves the background into help-page mode and hiding it moves it back. Outside a game
 * the title sprite is hidden while the page is up. During a game, closing the page gives the help
 * dialog underneath a one-second delay.
 */
using GameLib;
using GameLib.UI;
using GameLib.GamePad;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Kuchibi.UI.Help
{
	public class ControlsDialog : Dialog2DBase
	{
		public ControlsDialog(bool gameOngoing, KuchibiGame myGame) : base("Menu Select", myGame)
		{
			mMyGame = myGame;
			mGameOngoing = gameOngoing;
			mStripTexture = myGame.Content.Load<Texture2D>("Images/hudStrips");

			// The one-second delay only applies during a game; otherwise the dialog can be closed
			// right away.
			if (gameOngoing)
			{
				mIntroDelayTimer = new GameTimer(1.0f);
			}

			mLines.setTextAttributes(myGame.LargeFont, KuchibiGame.DIALOG_TITLE_COLOR, Align.CENTER);
			mLines.addText(new string[] { Kuchibi.Properties.Resources.controlsDialog_title });
			mLines.addVertPadding(10.0f);

			ImageElem imgElem = new ImageElem("Images/controller", Color.White, myGame.Content);
			// Caption positions are in the controller image's coordinates, and the anchor decides
			// which point of each text sits at that position.
			imgElem.addText(Kuchibi.Properties.Resources.controlsDialog_msg_selectStone
				, new Vector2(225.0f, 445.0f), myGame.StandardFont, 1.0f, KuchibiGame.TEXT_COLOR, Anchor.CENTER);
			imgElem.addText(Kuchibi.Properties.Resources.controlsDialog_msg_activateStone
				, new Vector2(650.0f, 55.0f), myGame.StandardFont, 1.0f, KuchibiGame.TEXT_COLOR, Anchor.TOP_LEFT);
			imgElem.addText(Kuchibi.Properties.Resources.controlsDialog_msg_pauseOptions
				, new Vector2(500.0f, 450.0f), myGame.StandardFont, 0.7f, KuchibiGame.DIALOG_TITLE_COLOR, Anchor.CENTER);
			imgElem.addText(Kuchibi.Properties.Resources.controlsDialog_msg_xButtonSurvivalMode
				, new Vector2(635.0f, 450.0f), myGame.StandardFont, 0.7f, KuchibiGame.DIALOG_TITLE_COLOR, Anchor.LEFT);
			imgElem.addText(Kuchibi.Properties.Resources.controlsDialog_msg_xButtonScrambleMode
				, new Vector2(635.0f, 480.0f), myGame.StandardFont, 0.7f, KuchibiGame.DIALOG_TITLE_COLOR, Anchor.LEFT);

			mLines.addElem(imgElem);

			calcBoundsAndPositions();
		}

		public override void update(GamePadState pad, float elapsedSeconds)
		{
			// While the intro timer runs, input is ignored; the frame on which it expires clears
			// it, and buttons are read from the next frame on.
			if (mIntroDelayTimer != null)
			{
				mIntroDelayTimer.update(elapsedSeconds);

				if (mIntroDelayTimer.isExpired())
				{
					mIntroDelayTimer = null;
				}
			}
			else if (mBButton.isTriggered(pad, elapsedSeconds) || mBackButton.isTriggered(pad, elapsedSeconds))
			{
				mMyGame.Dialogs.hideCurrentDialog();
				mMyGame.SoundBank.PlayCue(mSelectSoundName);
			}
		}

		public override void draw()
		{
			base.draw();

			// The back strip appears only once the dialog accepts input.
			if (mIntroDelayTimer == null)
			{
				Dialog.drawBackStrip(mSpriteBatch, mStripTexture, mMyGame);
			}
		}

		public override void showDialog()
		{
			mMyGame.Background.enterHelpPage(mGameOngoing);

			if (!mGameOngoing)
			{
				mMyGame.Background.hideTitleSprite();
			}

			base.showDialog();
		}

		public override void dialogWasHidden()
		{
			mMyGame.Background.exitHelpPage(mGameOngoing);

			if (mGameOngoing)
			{
				((Kuchibi.UI.Help.HelpDialog)mMyGame.Dialogs.getCurrent()).setDelayTimer(1.0f);
			}
			else
			{
				mMyGame.Background.showTitleSprite();
			}
		}

		private KuchibiGame mMyGame;
		private GameTimer mIntroDelayTimer;
		private ButtonControl mBButton = ButtonControl.getControl(ButtonControl.Bt.B);
		private ButtonControl mBackButton = ButtonControl.getControl(ButtonControl.Bt.BACK);
		private bool mGameOngoing;
		private Texture2D mStripTexture;
	}
}
