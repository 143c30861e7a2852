namespace GameLib.Animation.Predef
{
    /// <summary>
    /// <p>Generates a &quot;wobble&quot; animation that involves
    /// a distortion in horizontal and vertical direction, combined
    /// with a slight rotation.</p>
    /// 
    /// <p>The animation starts in expanded state (with UniformScale 1+strength*0.05f) and 
    /// loops back and forth to the original UniformScale, while the rotation
    /// swings between -strength*0.05f and strength*0.05f.</p>
    /// </summary>
    /// <typeparam name="T">Must be something that is Rotatable and Scalable</typeparam>
    public class Wobble2D<T> : ComboAnimation2D where T : UniformScaleAnimationTarget, RotateAnimationTarget2D
    {

        /// <summary>
        /// Constructs the Wobble2D animation.
        /// 
        /// </summary>
        /// <param name="target">
        /// The target on whose scale and rotation the
        /// animation will act.
        /// </param>
        /// <param name="strength">
        /// Determines the scale maximum of the animation. If the
        /// strength is set to zero, the animation will not display
        /// any distortion.
        /// </param>
        /// <param name="speed">
        /// Speed of the animation.
        /// </param>
        public Wobble2D(T target, float strength, float speed) {
            // With strength 2, scale swings between 1.1 and 1.0 while rotation swings between -0.1
            // and 0.1. Both durations divide by speed, so doubling speed halves them and speed 0
            // gives an infinite duration. Strength 0 gives no visible distortion.
            this.addAnimation(new UniformScaleLoop(target, 1 + 0.05f * strength, 1.0f, 1, 0.2f / speed));
            this.addAnimation(new RotateLoop2D(target, -0.05f * strength, 0.05f * strength, 0, 0.3f / speed));
        }
    }
}
