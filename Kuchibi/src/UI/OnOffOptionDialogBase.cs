/*
 * A controller dialog that shows one on/off setting, flips it with left or right on the left
 * stick, and commits it when B or Back closes the dialog. Subclasses supply the setting through
 * getCurrentOptionState and setCurrentOptionState. The setting is read once while the base
 * constructor runs, and it is written back only on closing, so flipping alone stores nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Kuchibi.Properties;
using GameLib.Animation;
using GameLib.GamePad;
using GameLib.IO;
using GameLib.UI;

namespace Kuchibi.UI
{
    public abstract class OnOffOptionDialogBase : Dialog2DBase
    {
        // items
        protected KuchibiGame mMyGame;
        // controls
        private ButtonControl mBButton = ButtonControl.getControl(ButtonControl.Bt.B);
        private ButtonControl mBackButton = ButtonControl.getControl(ButtonControl.Bt.BACK);
        private StickControl mStick = StickControl.getControl(StickControl.St.LEFT);
        // current option state
        private bool mOptionOn;
        // on/off display
        private TextElem mOnOffElem;
        private string mOnText;
        private string mOffText;

        /// <summary>
        /// Builds the title, the "text: value" line and a legend, then sets up the show and hide
        /// animations. The hide animation's end closes the dialog.
        /// </summary>
        public OnOffOptionDialogBase(string title, string text, string adjustText, string onText, string offText,
                                     bool opaqueBackground, KuchibiGame myGame)
            : base(null, myGame)
        {
            mMyGame = myGame;
            // A see-through dialog gets 240 pixels of padding and is centred.
            if (!opaqueBackground)
            {
                mPadding = 240f;
                Anchor = Anchor.CENTER;
            }
            Background = new DialogBackground(opaqueBackground, myGame);
            mOnText = onText;
            mOffText = offText;
            mLines.setTextAttributes(mMyGame.StandardFont, KuchibiGame.DIALOG_TITLE_COLOR);
            mLines.addText(title);
            mLines.addVertPadding(20);
            // read options
            mOptionOn = getCurrentOptionState();
            mLines.setTextAttributes(mMyGame.StandardFont, KuchibiGame.DIALOG_CHOICE_COLOR);
            mLines.addText(text + ": ");
            // Keeps the element so update can change its text in place.
            mOnOffElem = mLines.addText(getOnOffAsText());
            mLines.addVertPadding(20);
            // legend
            mLines.setTextAttributes(mMyGame.XBoxStickArrowsLeftRightFont, 0.75f, Color.White);
            // The legend's single characters are drawn in the controller glyph fonts, with each
            // font applying to the text added after it.
            mLines.addText("a");
            mLines.setTextAttributes(mMyGame.XBoxSticksFont, 0.75f, Color.White);
            mLines.addText("a");
            mLines.setTextAttributes(mMyGame.XBoxStickArrowsLeftRightFont, 0.75f, Color.White);
            mLines.addText("b");
            mLines.setTextAttributes(mMyGame.StandardFont, 0.75f, KuchibiGame.TEXT_COLOR);
            mLines.addText(" " + adjustText);
            mLines.addHorzPadding(50);
            mLines.setTextAttributes(mMyGame.XBoxButtonsFont, 0.75f, Color.White);
            mLines.addText("d");
            mLines.setTextAttributes(mMyGame.StandardFont, 0.75f, KuchibiGame.TEXT_COLOR);
            mLines.addText(" " + Resources.msg_back);
            // show!
            calcBoundsAndPositions();
            Dialog.createDialogShowHideAnimations(this,
                                                  delegate { mMyGame.Dialogs.hideCurrentDialog(); });
        }

        private string getOnOffAsText()
        {
            return mOptionOn ? mOnText : mOffText;
        }

        /// <summary>
        /// Checks the stick before the buttons, so a frame with both only flips the setting.
        /// </summary>
        public override void update(GamePadState pad, float elapsedSeconds)
        {
            base.update(pad, elapsedSeconds);
            StickControl.Dir dir = mStick.getStickDirection2LeftRight(pad, elapsedSeconds);
            if (StickControl.isLeft(dir) || StickControl.isRight(dir))
            {
                // switch option
                mOptionOn = !mOptionOn;
                mOnOffElem.Text = getOnOffAsText();
                mMyGame.SoundBank.PlayCue("Menu Change");
            }
            else if (mBButton.isTriggered(pad, elapsedSeconds) || mBackButton.isTriggered(pad, elapsedSeconds))
            {
                // back
                mHideAnimation.start();
                mMyGame.SoundBank.PlayCue("Menu Select");
                // Commits the value shown when the dialog closes, even if it was flipped back to
                // its start.
                setCurrentOptionState(mOptionOn);
            }
        }

        protected abstract bool getCurrentOptionState();

        protected abstract void setCurrentOptionState(bool on);
    }
}
