/*
 * Fades the Alpha of several targets together through a chain of key frames, each frame shifting
 * every target by the same amount. init records each target's current alpha and clears the frames.
 * addChangeAlphasBy appends relative steps as absolute per-target values, and start loads the
 * first end values. nextFrame then rolls end values into start values as the base class moves on.
 */
using System;
using System.Collections.Generic;

namespace GameLib.Animation
{
    public class MultiAlphaAnimation : AnimationBase
    {
        protected AlphaAnimationTarget[] mTargets;
        /// <summary>
        /// One list per target, holding the absolute alpha to reach at the end of each key frame.
        /// Each list gains one entry for every key frame added.
        /// </summary>
        private List<float>[] mAlphas;
        private float[] mStartAlphas;
        private float[] mEndAlphas;

        public MultiAlphaAnimation()
        {
        }

        public void changeAlphasBy(AlphaAnimationTarget target,
            float duration, float animFactor, params float[] alphas)
        {
            this.init(target);
            this.addChangeAlphasBy(duration, animFactor, alphas);
            this.start();
        }

        // preparations
        //
        public void init(params AlphaAnimationTarget[] target)
        {
            // Must come before start and addChangeAlphasBy, which index the arrays sized here.
            this.mTargets = target;
            this.mAlphas = new List<float>[this.mTargets.Length];
            this.mStartAlphas = new float[this.mTargets.Length];
            for (int i = 0; i < this.mTargets.Length; ++i)
            {
                this.mStartAlphas[i] = this.mTargets[i].Alpha;
                this.mAlphas[i] = new List<float>();
            }
            this.resetKeyFrames();
        }

        public override void start()
        {
            base.start();

            // Only the end alphas are rebuilt here. The start alphas keep whatever init or the
            // last nextFrame left, which after a loop restart is the final frame's value.
            this.mEndAlphas = new float[this.mTargets.Length];
            for (int i = 0; i < this.mEndAlphas.Length; ++i)
            {
                this.mEndAlphas[i] = this.mAlphas[i][this.mCurrentFrame];
            }
        }

        protected override void updateAnimation(float totalProgress, float frameProgress)
        {
            for (int i = 0; i < this.mTargets.Length; ++i)
            {
                float begin = this.mStartAlphas[i];
                float end = this.mEndAlphas[i];
                // frameProgress is already eased by the key frame. For example, begin 0.2, end 0.7
                // and progress 0.5 give 0.45.
                this.mTargets[i].Alpha = begin + (end - begin) * frameProgress;
            }
        }

        public void addChangeAlphasBy(float duration, float animFactor, params float[] alphas)
        {
            foreach (float x in alphas)
            {
                this.addKeyFrame(duration, animFactor);
                for (int i = 0; i < this.mTargets.Length; ++i)
                {
                    // Steps chain from the previous value. A start alpha of 0.2 with steps 0.5 and
                    // -0.3 stores 0.7, then 0.4.
                    float previous = this.mAlphas[i].Count == 0 ? this.mStartAlphas[i]
                        : this.mAlphas[i][this.mAlphas[i].Count - 1];
                    this.mAlphas[i].Add(previous + x);
                }
            }
        }

        protected override void nextFrame()
        {
            base.nextFrame();

            for (int i = 0; i < this.mTargets.Length; ++i)
            {
                this.mStartAlphas[i] = this.mEndAlphas[i];
                // Past the last frame the end value is kept, so start and end match and a final
                // updateAnimation(1, 1) holds that value.
                if (this.mCurrentFrame < this.mAlphas[i].Count)
                {
                    this.mEndAlphas[i] = this.mAlphas[i][this.mCurrentFrame];
                }
            }
        }
    }
}
