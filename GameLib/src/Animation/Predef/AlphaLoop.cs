using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameLib.Animation.Predef
{
    /// <summary>
    /// An alpha loop goes between the two alphas passed in, and starts at the initial alpha passed in.
    /// 
    /// For example, if you want to loop between alphas 0.5 and 1, you can get a "smoother" alpha if
    /// you pass in 0.25, .5, 1 for the initial, alpha1, and alpha2 properties.
    /// 
    /// </summary>
    public class AlphaLoop : AlphaAnimation
    {
        public AlphaLoop(AlphaAnimationTarget target,
            float alpha1,
            float alpha2,
            float initialAlpha,
            float duration)
        {
            init(target, initialAlpha);
            // Time from initialAlpha to alpha2 at the same rate as a full alpha1-to-alpha2 sweep.
            // Example: alpha1 0.5, alpha2 1, initial 0.75, duration 2 gives 0.25 * 2 / 0.5 = 1.
            float firstSectionDuration = (alpha2 - initialAlpha) * duration / (alpha2 - alpha1);
            addAlphas(firstSectionDuration, 1, alpha2);
            addAlphas(duration, 1, alpha1);
            // Returns to initialAlpha so the loop joins up. Each cycle lasts 2 * duration, and
            // both partial times stay non-negative only when initialAlpha lies between alpha1 and
            // alpha2.
            addAlphas(duration - firstSectionDuration, 1, initialAlpha);
            Loop = true;
        }
    }
}
