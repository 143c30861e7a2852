/*
 * Adds an X button icon and its hint text, both at x 0 and y 350, to the HUD's left-side texts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLib.Scene;
using GameLib.UI;

namespace Kuchibi.Scene
{
    public class ScrambleGameHUD : GameHUD
    {
        public ScrambleGameHUD(KuchibiGame myGame) : base(myGame)
        {
        }

        protected override void addAdditionalLeftTexts()
        {
            mTexts.Add(ElemType.X_BUTTON, new Text('\x0082' + "\n \n ", 0, 350, false, mMyGame.SmallFont, false, this));
            // The leading spaces push the hint past the button icon drawn at the same position.
            mTexts.Add(ElemType.X_BUTTON_HINT, new Text("   " + Kuchibi.Properties.Resources.scrambleHUD_xButtonMessage,
                0, 350, false, mMyGame.SmallFont, true, this));
        }
    }
}
