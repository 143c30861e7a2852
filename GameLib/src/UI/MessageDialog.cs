/*
 * Lays out a message, plus an optional smaller second text, in a dialog and calls a given delegate
 * after the dialog is closed through closeDialog.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLib.UI
{
    public class MessageDialog : Dialog2DBase
    {
        protected GameBase mMyGame;
        protected MessageDialogClosedDelegate mClosedDelegate;

        public MessageDialog(string text, string additionalText, int additionalTextWidth, Color textColor, Color? additionalTextColor, GameBase myGame, MessageDialogClosedDelegate closedDelegate)
            : base(null, myGame)
        {
            mMyGame = myGame;
            mClosedDelegate = closedDelegate;

            //lines
            mLines.LineKerning = 10;
            mLines.setTextAttributes(myGame.StandardFont, textColor);

            //message
            mLines.addText(text);
            mLines.addBreak();

            // The extra text needs both its text and its colour; if either is missing, it is left
            // out silently.
            if (additionalText != null && additionalTextColor.HasValue)
            {
                mLines.setTextAttributes(myGame.StandardFont, 0.75f, additionalTextColor.Value);
                // A width of 0 adds the text as given; any other width passes it to addParagraph
                // with that width.
                if (additionalTextWidth == 0)
                {
                    mLines.addText(additionalText);
                }
                else
                {
                    mLines.addParagraph(additionalTextWidth, additionalText);
                }
                mLines.addBreak();
            }

            calcBoundsAndPositions();
        }

        /**
         * will be called after closing dialog.<p>
         * call this instead of hideCurrentDialog() unless you want to handle actions with some external methods
         */
        public virtual void closeDialog()
        {
            mMyGame.Dialogs.hideCurrentDialog();
            // The dialog is hidden before the delegate runs, and a null delegate is allowed.
            if (mClosedDelegate != null)
            {
                mClosedDelegate();
            }
        }
    }
}
