/*
 * Wraps the library confirm dialog with the game's colours, background and a scale animation about
 * the screen centre. A non-opaque dialog is centred with 240 pixels of padding. Closing first
 * plays the hide animation, and the base close runs only when that animation completes.
 */
using GameLib;
using GameLib.UI;
using GameLib.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Kuchibi.UI
{
	public class KuchibiConfirmDialog : ConfirmDialog
	{
		/// <summary>
		/// Shorthand with no extra text and the OK label as the only choice.
		/// </summary>
		public KuchibiConfirmDialog(string title, bool opaqueBackground, KuchibiGame myGame, ConfirmDialogClosedDelegate closedDelegate)
			: this(title, null, 0, Kuchibi.Properties.Resources.msg_ok, opaqueBackground, myGame, closedDelegate)
		{
		}

		public KuchibiConfirmDialog(string title, string additionalText , int additionalTextWidth
			, string confirmChoice, bool opaqueBackground, KuchibiGame myGame, ConfirmDialogClosedDelegate closedDelegate)
			: base(title, additionalText, additionalTextWidth, confirmChoice, "Menu Select"
			, KuchibiGame.DIALOG_TITLE_COLOR, KuchibiGame.DIALOG_CHOICE_COLOR, myGame, closedDelegate)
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
		/// Delays the real close until the hide animation's callback calls hideAnimationComplete.
		/// </summary>
		protected override void dialogClosed()
		{
			mHideAnimation.start();
		}

		private void hideAnimationComplete()
		{
			base.dialogClosed();
		}

		/// <summary>
		/// Animation callback: translates the screen centre to the origin, scales, and translates
		/// back, so the dialog grows or shrinks in place.
		/// </summary>
		public void hideShowAnimationProcessor(float currentValue)
		{
			mTransformMatrix = Matrix.CreateTranslation(-GameBase.SCREEN_CENTER_V3)
				* Matrix.CreateScale(currentValue)
				* Matrix.CreateTranslation(GameBase.SCREEN_CENTER_V3);
		}
	}
}
