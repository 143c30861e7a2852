using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameLib.Animation.Predef
{
    /// <summary>
    /// A scale loop goes between the two scales passed in, and starts at the initial scale passed in.
    /// 
    /// For example, if you want to loop between scales 0.5 and 1, you can get a "smoother" scale if
    /// you pass in 0.25, .5, 1 for the initial, scale1, and scale2 properties.
    /// 
    /// </summary>
    public class UniformScaleLoop : UniformScaleAnimation
    {
        public UniformScaleLoop(UniformScaleAnimationTarget target,
            float scale1,
            float scale2,
            float initialScale,
            float duration)
        {
            init(target, initialScale);
            // Time from initialScale to scale2 at the full-sweep rate. Example: scale1 1, scale2
            // 2, initial 1.5, duration 4 gives 0.5 * 4 / 1 = 2. Equal scales give 0.
            float firstSectionDuration = scale2 == scale1 ? 0 : (scale2 - initialScale) * duration / (scale2 - scale1);
            addScales(firstSectionDuration, 1, scale2);
            addScales(duration, 1, scale1);
            // Finishes at initialScale so the loop joins up. Each cycle lasts 2 * duration, and
            // initialScale must lie between the two scales for the times to stay non-negative.
            addScales(duration - firstSectionDuration, 1, initialScale);
            Loop = true;
        }
    }
}
