/*
 * Wraps the library message dialog with the game's colours, background and a scale animation about
 * the screen centre. Closing first plays the hide animation, and the base close happens when that
 * animation completes.
 */
using GameLib;
using GameLib.UI;
using GameLib.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Kuchibi.UI
{
	public class KuchibiMessageDialog : GameLib.UI.MessageDialog
	{
		public KuchibiMessageDialog(string title, string text, int textWidth, bool opaqueBackground
			, KuchibiGame myGame, MessageDialogClosedDelegate closedDelegate)
			: base(title, text, textWidth, KuchibiGame.DIALOG_TITLE_COLOR, KuchibiGame.DIALOG_CHOICE_COLOR, myGame, closedDelegate)
		{
			if (!opaqueBackground)
			{
				Anchor = Anchor.CENTER;
				mPadding = 240.0f;
			}

			Background = new DialogBackground(opaqueBackground, myGame);

			Dialog.createDialogShowHideAnimations(this
				, (float totalProgress) => { hideAnimationComplete(); });
		}

		public override Matrix getTransformMatrix()
		{
			return mTransformMatrix;
		}

		/// <summary>
		/// Repeated close requests while the animation runs are ignored, so the animation does not
		/// start over.
		/// </summary>
		public override void closeDialog()
		{
			if (!mHideAnimation.isRunning())
			{
				mHideAnimation.start();
			}
		}

		private void hideAnimationComplete()
		{
			base.closeDialog();
		}

		/// <summary>
		/// Scales around the screen centre by moving it to the origin first, so the dialog keeps
		/// its place while it grows or shrinks.
		/// </summary>
		public void hideShowAnimationProcessor(float currentValue)
		{
			mTransformMatrix = Matrix.CreateTranslation(-GameBase.SCREEN_CENTER_V3)
				* Matrix.CreateScale(currentValue)
				* Matrix.CreateTranslation(GameBase.SCREEN_CENTER_V3);
		}
	}
}
