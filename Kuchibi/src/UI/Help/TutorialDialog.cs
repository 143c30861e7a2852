/*
 * Shows one tutorial page as a dialog that hides itself and unpauses the game once the player
 * presses A. For the first 1.5 seconds the last line, the OK prompt, stays invisible and A presses
 * are ignored; the timer field doubles as the flag and is set to null when it expires. Showing the
 * dialog also registers the save game with the save worker.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameLib;
using GameLib.Animation;
using GameLib.IO;
using GameLib.UI;
using Kuchibi;
using Kuchibi.UI.Help;
using GameLib.GamePad;

namespace Kuchibi.UI.Help
{
	public class TutorialDialog : Dialog2DBase
	{
		//--------------------------------------------------------------------------
		private GameLib.GamePad.ButtonControl mAButton = GameLib.GamePad.ButtonControl.getControl(GameLib.GamePad.ButtonControl.Bt.A);

		//--------------------------------------------------------------------------
		private const int WIDTH = 850;

		//--------------------------------------------------------------------------
		private KuchibiGame mMyGame;
		private GameTimer mInitialDelay; //needed to circumvent fast finger behaviour


		//--------------------------------------------------------------------------
		public override float Alpha
		{
			set
			{
				// Whatever base.Alpha does to the lines, while the delay timer exists the last
				// line is set back to 0, so the prompt stays hidden until the delay ends.
				base.Alpha = value;
				if(mInitialDelay != null)
				{
					mLines.getLastLine().Alpha = 0;
				}
			}
		}


		//--------------------------------------------------------------------------
		public TutorialDialog(string title, string text, KuchibiGame myGame) 
			: base("Menu Select", myGame)
		{
			mMyGame = myGame;

			Background = new DialogBackground(true, myGame);
			
			HelpPage.addPage(mLines, title, text, WIDTH, true, myGame);
			mLines.addVertPadding(20);
			
			mLines.setTextAttributes(mMyGame.XBoxButtonsFont, Color.White, Align.CENTER);
			mLines.addText("b");
			mLines.setTextAttributes(mMyGame.StandardFont, KuchibiGame.DIALOG_CHOICE_COLOR);
			mLines.addText(" " + Properties.Resources.msg_ok);

			// Called after every line is added, so the layout takes in the prompt line as well.
			calcBoundsAndPositions();

			//give the user some time to read the first page
			mInitialDelay = new GameTimer(1.5f);

			Dialog.createDialogShowHideAnimations(this, 
				delegate(float totalProgress)
				{
					hideAnimationComplete();
				});
		}


		//--------------------------------------------------------------------------
		public override void update(GamePadState pad, float elapsedSeconds)
		{
			base.update(pad, elapsedSeconds);

			// A null timer means the delay is over. Until then A is not read at all, so a press
			// carried over from the previous screen cannot close the dialog at once.
			if(mInitialDelay != null)
			{
				mInitialDelay.update(elapsedSeconds);
				if(mInitialDelay.isExpired())
				{
					// Clearing the timer ends the delay permanently: later frames take the else
					// branch and read A, and the prompt becomes visible.
					mInitialDelay = null;
					mLines.getLastLine().Alpha = 1;
				}
			}
			else if(mAButton.isTriggered(pad, elapsedSeconds))
			{
				// Only the hide animation starts here; its end callback, hideAnimationComplete,
				// closes the dialog and unpauses.
				mHideAnimation.start();
				mMyGame.SoundBank.PlayCue(mSelectSoundName);
			}
		}


		//--------------------------------------------------------------------------
		public override Matrix getTransformMatrix()
		{
			return mTransformMatrix;
		}


		//--------------------------------------------------------------------------
		private void hideAnimationComplete()
		{
			mMyGame.Dialogs.hideCurrentDialog();
			mMyGame.unpauseGame();
		}


		//--------------------------------------------------------------------------
		public void hideShowAnimationProcessor(float currentValue)
		{
			// Scales about the screen centre by moving the centre to the origin, scaling by
			// currentValue and moving back. A value of 0.5 therefore shrinks the dialog to half
			// size around the centre rather than around the top-left corner.
			mTransformMatrix = 
				Matrix.CreateTranslation(-GameBase.SCREEN_CENTER_V3) *
				Matrix.CreateScale(currentValue) *
				Matrix.CreateTranslation(GameBase.SCREEN_CENTER_V3);
		}


		//--------------------------------------------------------------------------
		public override void showDialog()
		{
			base.showDialog();
			mMyGame.SaveWorker.addSaveClient(mMyGame.SaveGame);
		}
	}
}
