using System;
using System.Collections.Generic;
using System.Linq;

namespace GameLib.Animation
{
    /// <summary>
    /// Animates a target's Scale through a list of key scales, one per keyframe, interpolating
    /// linearly within each keyframe.
    /// </summary>
    public class UniformScaleAnimation : AnimationBase
    {
        /// <summary>
        /// Sentinel meaning "hold the previous scale", so a real scale of positive infinity cannot
        /// be keyed.
        /// </summary>
        public const float NO_SCALE = float.PositiveInfinity;
        

        protected UniformScaleAnimationTarget mTarget;
        private List<float> mScales;
        private float mInitialScale;
        private float mBeginScale;
        private float mEndScale;

        /// <summary>
        /// Constructor.
        /// </summary>
        public UniformScaleAnimation()
        {
            mScales = new List<float>();
        }

        /// <summary>
        /// Initializes and plays the animation.
        /// </summary>
        /// <param name="target">The animation target.</param>
        /// <param name="duration">The duration of each frame.</param>
        /// <param name="initialScale">The initial scale.</param>
        /// <param name="scales">A variable length array containing the scale of each frame.</param>
        public void scale(UniformScaleAnimationTarget target, float duration, float animFactor, float initialScale, params float[] scales)
        {
            // init must come first, because it clears earlier scales and keyframes that start
            // would otherwise use.
            init(target, initialScale);
            addScales(duration, animFactor, scales);
            start();
        }
        
        public void init(UniformScaleAnimationTarget target, float initialScale)
        {
            mScales.Clear();
            mTarget = target;
            mInitialScale = initialScale;
            resetKeyFrames();
        }

        /// <summary>
        /// Begins the animation, resets the current frame and restarts the clock.
        /// Can be used with an already initialized animation.
        /// </summary>
        public override void start()
        {
            base.start();
            mBeginScale = mInitialScale;
            // The target jumps to the initial scale at once. Indexing mScales below throws if no
            // scales were added.
            mTarget.Scale = mBeginScale;
            mEndScale = mScales[mCurrentFrame];
        }

        /// <summary>
        /// Goes to the next animation frame.
        /// </summary>
        protected override void nextFrame()
        {
            base.nextFrame();
            mBeginScale = mEndScale;
            // After the last keyframe the end scale stays at the final value.
            if (mCurrentFrame < mScales.Count)
            {
                mEndScale = mScales[mCurrentFrame];
            }
        }

        /// <summary>
        /// Update the target.
        /// </summary>
        /// <param name="totalProgress">The total animation progress.</param>
        /// <param name="frameProgress">The current keyframe progress.</param>
        protected override void updateAnimation(float totalProgress, float frameProgress)
        {
            // Example: begin 1, end 1.5 and frameProgress 0.4 give a scale of 1.2.
            mTarget.Scale = mBeginScale + (mEndScale - mBeginScale) * frameProgress;
        }

        /// <summary>
        /// Adds scales to the end of the scaling list. Skips animation if infinity is sent as parameter.
        /// </summary>
        /// <param name="duration">The duration of each step.</param>
        /// <param name="scales">The scales to add.</param>
        public void addScales(float duration, float animFactor, params float[] scales)
        {
            foreach (float s in scales)
            {
                addKeyFrame(duration, animFactor);
                if (s == NO_SCALE)
                {
                    // With no earlier scale, the initial scale is held.
                    mScales.Add(mScales.Count == 0 ? mInitialScale : mScales[mScales.Count - 1]);
                }
                else
                {
                    mScales.Add(s);
                }
            }
        }

        /// <summary>
        /// Adds a relative change to the end of the frame list.
        /// </summary>
        /// <param name="duration">The initial frame duration.</param>
        /// <param name="scales">The scale changes.</param>
        public void addScaleBy(float duration, float animFactor, params float[] scales)
        {
            foreach (float change in scales)
            {
                addKeyFrame(duration, animFactor);
                float prevScale = mScales.Count == 0 ? mInitialScale : mScales[mScales.Count - 1];
                // Changes accumulate. Initial 1 with changes 0.2 and -0.5 keys 1.2, then 0.7.
                mScales.Add(prevScale + change);
            }
        }
    }
}
