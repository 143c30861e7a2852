/*
 * Builds a modal prompt that shows a title, optional smaller detail text and one labelled button
 * hint, then closes when a chosen pad button is triggered. The text constructors chain down to the
 * button constructor, which stores the game, callback and button controls before any text is laid
 * out. The text constructor then fills the inherited line layout and calls calcBoundsAndPositions
 * last, once every line exists. Each update polls the buttons and, on a trigger, hides the dialog,
 * runs the callback and plays the select cue.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GameLib.GamePad;


namespace GameLib.UI
{
	public class ConfirmDialog : Dialog2DBase
	{
		private GameLib.GamePad.ButtonControl mMainButton;
		private GameLib.GamePad.ButtonControl mSecondaryButton;

		protected ConfirmDialogClosedDelegate mClosedDelegate;
		protected GameBase mMyGame;
	
		public ConfirmDialog (string text, string confirmChoice, string selectSoundName, Color titleColor, Color confirmColor, GameBase myGame, ConfirmDialogClosedDelegate closedDelegate)
		: this(text, null, 0, confirmChoice, selectSoundName, titleColor, confirmColor, myGame, closedDelegate)
		{
		}

		/// <summary>
		/// Closes on the A or BACK button. The detail text uses a 0.75 scale; a width of 0 keeps it
		/// on one line, and any other value wraps it as a paragraph of that width.
		/// </summary>
		public ConfirmDialog (string text, string additionalText, int additionalTextWidth, string confirmChoice, string selectSoundName, Color titleColor, Color confirmColor, GameBase myGame, ConfirmDialogClosedDelegate closedDelegate)
		: this(ButtonControl.Bt.A, ButtonControl.Bt.BACK, selectSoundName, myGame, closedDelegate)
		{
			mLines.LineKerning = 10f;
			mLines.setTextAttributes(myGame.StandardFont, titleColor);
			mLines.addText(text);
			mLines.addBreak();
			
			if (additionalText != null) {
				mLines.setTextAttributes(myGame.StandardFont, 0.75f, confirmColor);
				if (additionalTextWidth == 0) {
					mLines.addText(additionalText);
				}
				else {
					mLines.addParagraph(additionalTextWidth, additionalText);
				}
				mLines.addBreak();
			}
			
			addButtonOption("b", confirmChoice, confirmColor, 1f, 1f);
			calcBoundsAndPositions();
		}
		
		public ConfirmDialog (ButtonControl.Bt mainButton, ButtonControl.Bt? secondaryButton, string selectSoundName, GameBase myGame, ConfirmDialogClosedDelegate closedDelegate)
		: base(selectSoundName, myGame)
		{
			mMyGame = myGame;
			mClosedDelegate = closedDelegate;
			mMainButton = ButtonControl.getControl(mainButton);
			// A null secondary button leaves mSecondaryButton null, and update checks for that
			// before polling it.
			if (secondaryButton != null) {
				mSecondaryButton = ButtonControl.getControl(secondaryButton.Value);
			}
		}
		
		/// <summary>
		/// The first size scales the button glyph drawn in the button font; the second scales the
		/// label that follows it.
		/// </summary>
		protected void addButtonOption(string buttonChar, string confirmChoice, Color confirmColor, float textSize, float buttonSize)
		{
			mLines.setTextAttributes(mMyGame.XBoxButtonsFont, textSize, Color.White);
			mLines.addText(buttonChar);
			mLines.setTextAttributes(mMyGame.StandardFont, buttonSize, confirmColor);
			mLines.addText(" " + confirmChoice);
		}
		
		protected virtual void dialogClosed()
		{
			// The dialog is hidden before the callback runs, and update plays the select cue only
			// after both steps.
			mMyGame.Dialogs.hideCurrentDialog();
			if (mClosedDelegate != null) {
				mClosedDelegate();
			}
		}

		/* public override methods */
		
		public override void update(GamePadState pad, float elapsedSeconds)
		{
			base.update(pad, elapsedSeconds);
			// With || the secondary button is only polled when the main button did not trigger.
			if (mMainButton.isTriggered(pad, elapsedSeconds) || (mSecondaryButton != null && mSecondaryButton.isTriggered(pad, elapsedSeconds))) {
				dialogClosed();
				if (mSelectSoundName != null) {
					mMyGame.SoundBank.PlayCue(mSelectSoundName);
				}
			}
		}
	}
}
