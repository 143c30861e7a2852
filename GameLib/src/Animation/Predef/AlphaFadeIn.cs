/*
 * Fades a target's alpha up to full over a given duration, optionally after a leading delay
 * section. start replaces the initial alpha with the target's current alpha, so the fade begins
 * from wherever the target is.
 */
namespace GameLib.Animation.Predef
{
    public class AlphaFadeIn : AlphaAnimation
    {
        public AlphaFadeIn(AlphaAnimationTarget target, float duration, float startDelay)
        {
            init(target, 0);

            if (startDelay > 0)
            {
                // The delay becomes its own section with float.PositiveInfinity as its alpha
                // value; it is added only for a positive delay.
                addAlphas(startDelay, 1.0f, float.PositiveInfinity);
            }

            addAlphas(duration, 1.0f, 1.0f);
        }

        public AlphaFadeIn(AlphaAnimationTarget target, float duration)
            : this(target, duration, 0.0f)
        {
        }

        public override void start()
        {
            // Set before base.start, so the current alpha, not the 0 given to init, is the first
            // section's start.
            mInitialAlpha = mTarget.Alpha;
            base.start();
        }
    }
}
