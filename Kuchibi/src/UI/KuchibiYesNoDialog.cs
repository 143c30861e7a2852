#region Using Statements
using GameLib.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
#endregion

namespace Kuchibi.UI
{
    /// <summary>
    /// Yes/no dialog in the game's colours and "Menu Select" cue that scales in and out around the
    /// screen centre, and reports the choice only after the hide animation finishes.
    /// </summary>
    public class KuchibiYesNoDialog : YesNoDialog
    {
        private bool mClosedWithYesChoice;

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="title">Title of dialog.</param>
        /// <param name="opaqueBackground"> if true, dialog background will be in a light grey, otherwise transparent.</param>
        /// <param name="closedDelegate">Called when dialog closed with result of this dialog as the argument.</param>
        public KuchibiYesNoDialog(string title, bool opaqueBackground, KuchibiGame myGame, YesNoDialogClosedDelegate closedDelegate)
            : this(title, null, 0, Properties.Resources.msg_yes, Properties.Resources.msg_no,
            opaqueBackground, myGame, closedDelegate)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="title">Title of dialog.</param>
        /// <param name="additionalText">Additional text beneath the buttons</param>
        /// <param name="opaqueBackground"> if true, dialog background will be in a light grey, otherwise transparent.</param>
        /// <param name="closedDelegate">Called when dialog closed with result of this dialog as the argument.</param>
        public KuchibiYesNoDialog(string title, string additionalText, int additionalTextWidth, string yesChoice, string noChoice,
                                  bool opaqueBackground, KuchibiGame myGame, YesNoDialogClosedDelegate closedDelegate)
            : base(title, additionalText, additionalTextWidth, yesChoice, noChoice, "Menu Select",
                   KuchibiGame.DIALOG_TITLE_COLOR, KuchibiGame.DIALOG_CHOICE_COLOR, myGame, closedDelegate)
        {
            // A transparent dialog is centred and padded wider; an opaque one keeps the base
            // layout.
            if (!opaqueBackground)
            {
                Anchor = GameLib.UI.Anchor.CENTER;
                // Make it a little wider.
                mPadding = 240;
            }

            Background = new DialogBackground(opaqueBackground, myGame);

            // The hide animation's completion callback is what finally reports the result, so
            // closing is deferred until it ends.
            Dialog.createDialogShowHideAnimations(this, delegate(float totalProgress) { hideAnimationComplete(); });
        }

        /// <summary>
        /// Returns the scale matrix set by the animation processor, so the dialog is drawn scaled
        /// about the screen centre.
        /// </summary>
        public override Matrix getTransformMatrix()
        {
            return mTransformMatrix;
        }

        /// <summary>
        /// Stores the choice and starts the hide animation instead of closing at once; the delegate
        /// fires later from hideAnimationComplete.
        /// </summary>
        protected override void dialogClosed(bool yesChoice)
        {
            mClosedWithYesChoice = yesChoice;
            mHideAnimation.start();
        }

        private void hideAnimationComplete()
        {
            // Forwards the stored choice, so the result reaches the delegate with the value chosen
            // before the animation started.
            base.dialogClosed(mClosedWithYesChoice);
        }

        #region Dialog animation functions
        /// <summary>
        /// Show and hide animation processor that scales the dialog size linearly.
        /// </summary>
        /// <param name="currentValue">Current animation value, i.e. the scale.</param>
        public void hideShowAnimationProcessor(float currentValue)
        {
            // Move to origin
            mTransformMatrix = Matrix.CreateTranslation(-GameLib.GameBase.SCREEN_CENTER_V3)*
                               Matrix.CreateScale(currentValue)*
                               // Move back.
                               Matrix.CreateTranslation(GameLib.GameBase.SCREEN_CENTER_V3);
        }
        #endregion
    }
}
