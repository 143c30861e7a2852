using Microsoft.Xna.Framework;

namespace GameLib.Animation.Predef
{
    /// <summary>
    /// Lets an object pulse until Stop() is called.
    /// </summary>
    public class Pulse : UniformScaleAnimation
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="target">The animation target.</param>
        /// <param name="strength">The pulse strength.</param>
        /// <param name="speed">The pulse speed.</param>
        public Pulse(UniformScaleAnimationTarget target, float strength, float speed)
        {
            init(target, 1);
            // Two keyframes of 1/speed each, out to strength and back to 1. A speed of 2 gives 0.5
            // per keyframe. The animation is not started here; it loops until stopped.
            addScales(1 / speed, 1, strength, 1);
            Loop = true;
        }
    }
}
