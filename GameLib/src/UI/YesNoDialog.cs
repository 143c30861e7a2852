/*
 * A two-choice dialog. The constructors lay out a title, optional extra text and two choices, each
 * labelled with a button glyph, as text lines. update closes the dialog on the A or B button and
 * reports true or false to an optional delegate. The two shorter constructors pass defaults on to
 * the full one.
 */
using System;

using GameLib.GamePad;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameLib.UI
{
    public class YesNoDialog : Dialog2DBase
    {
        protected YesNoDialogClosedDelegate mClosedDelegate;
        protected GameBase mMyGame;

        private ButtonControl mAButton = ButtonControl.getControl(ButtonControl.Bt.A);
        private ButtonControl mBButton = ButtonControl.getControl(ButtonControl.Bt.B);

        /// <summary>
        /// Passes null text and width 0, so the block for extra text is skipped.
        /// </summary>
        public YesNoDialog(String text, String yesChoice, String noChoice, String selectSoundName, 
            Color titleColor, Color choicesColor, GameBase myGame, YesNoDialogClosedDelegate closedDelegate)
            : this(text, null, 0, yesChoice, noChoice, selectSoundName, titleColor, choicesColor, myGame, closedDelegate)
        {
        }
        /// <summary>
        /// Draws the additional text in the choices color.
        /// </summary>
        public YesNoDialog(String text, String additionalText, int additionalTextWidth,
            String yesChoice, String noChoice, String selectSoundName,
            Color titleColor, Color choicesColor, GameBase myGame, YesNoDialogClosedDelegate closedDelegate)
            : this(text, additionalText, additionalTextWidth, yesChoice, noChoice, selectSoundName,
                titleColor, choicesColor, choicesColor, myGame, closedDelegate)
        {
        }

        public YesNoDialog(String text , String additionalText, int additionalTextWidth,
            String yesChoice, String noChoice, String selectSoundName,
            Color titleColor, Color additionalTextColor, Color choicesColor,
            GameBase myGame, YesNoDialogClosedDelegate closedDelegate)
            : base(selectSoundName, myGame)
        {
            mMyGame = myGame;
            mClosedDelegate = closedDelegate;

            mLines.LineKerning = 10;

            mLines.setTextAttributes(myGame.StandardFont, titleColor);
            mLines.addText(new String[] { text });
            mLines.addBreak();

            if (additionalText != null)
            {
                mLines.setTextAttributes(myGame.StandardFont, 0.75f, additionalTextColor);
                // Width 0 puts the extra text on one line; any other width wraps it as a paragraph
                // of that width. Either way it is drawn at 0.75 scale.
                if(additionalTextWidth == 0)
                    mLines.addText(new String[] { additionalText });
                else
                    mLines.addParagraph(additionalTextWidth, additionalText);
                mLines.addBreak();
            }

            mLines.setTextAttributes(myGame.XBoxButtonsFont, Color.White);
            // A glyph string drawn in white in the buttons font, placed before each choice label.
            mLines.addText(new String[] { "b" });
            mLines.setTextAttributes(myGame.StandardFont, choicesColor);
            mLines.addText(new String[] { " " + yesChoice });
            mLines.addBreak();

            mLines.setTextAttributes(myGame.XBoxButtonsFont, Color.White);
            mLines.addText(new String[] { "d" });
            mLines.setTextAttributes(myGame.StandardFont, choicesColor);
            mLines.addText(new String[] { " " + noChoice });


            // Called once, after every line has been added.
            calcBoundsAndPositions();
        }


        protected virtual void dialogClosed(bool yesChoice)
        {
            // Hides the dialog before calling the delegate, so the delegate runs with this dialog
            // already hidden.
            mMyGame.Dialogs.hideCurrentDialog();
            if (mClosedDelegate != null)
                mClosedDelegate(yesChoice);
        }

        public override void update(GamePadState pad, float elapsedSeconds)
        {
            base.update(pad, elapsedSeconds);
            // A is checked first, so if both buttons trigger in the same update the answer is yes.
            // The selection sound plays only after the delegate returns.
            if (mAButton.isTriggered(pad, elapsedSeconds))
            {
                dialogClosed(true);
                if (mSelectSoundName != null) mMyGame.SoundBank.PlayCue(mSelectSoundName);
            }
            else if (mBButton.isTriggered(pad, elapsedSeconds))
            {
                dialogClosed(false);
                if (mSelectSoundName != null) mMyGame.SoundBank.PlayCue(mSelectSoundName);
            }
        }

    }
}
