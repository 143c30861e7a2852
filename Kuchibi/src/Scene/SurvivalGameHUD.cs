using Kuchibi.Properties;
using Kuchibi.Stones;

namespace Kuchibi.Scene
{
    /// <summary>
    /// The GameHUD for the Survival Mode. 
    /// </summary>
    public class SurvivalGameHUD : GameHUD
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SurvivalGameHUD"/> class.
        /// </summary>
        /// <param name="myGame">the game</param>
        public SurvivalGameHUD(KuchibiGame myGame) : base(myGame)
        {
        }

        /// <summary>
        /// Adds the additional left texts.
        /// </summary>
        protected override void addAdditionalLeftTexts()
        {
            // X
            // Button hint
            mTexts.Add(ElemType.X_BUTTON, new Text("" + '\u0082' + "\n \n \n ", 0, 350, false, mMyGame.SmallFont, false, this));
            // X press message
            // hint;
            string hintString = "   " + Resources.survivalHUD_xButtonMessage;
            // Both texts sit at the same position; the hint starts with three spaces so it begins
            // to the right of the button glyph drawn by the X_BUTTON text.
            mTexts.Add(ElemType.X_BUTTON_HINT, new Text(hintString, 0, 350, false, mMyGame.SmallFont, true, this));
        }
    }
}
