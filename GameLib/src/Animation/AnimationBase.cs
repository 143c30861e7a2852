/*
 * Runs a time-based animation as a chain of key frames, each with its own duration and easing
 * exponent. A subclass adds frames through addKeyFrame and calls start, and callers then pass
 * elapsed seconds to update. update advances the current KeyFrame, weights its progress by that
 * frame's share of the total, and passes both values to the subclass's updateAnimation. Leftover
 * time spills into later frames. Past the last frame the run restarts when looping, or otherwise
 * stops and calls the end delegate. stop ends a run early and reports the progress reached.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;


namespace GameLib.Animation
{
    public delegate void AnimationEndDelegate(float lastProgress);

    public abstract class AnimationBase : IAnimation
    {
        /// <summary>
        /// One segment of the run. Its progress goes from 0 to 1 over mDuration seconds, reshaped
        /// by the exponent mAnimFactor.
        /// </summary>
        protected class KeyFrame
        {
            public float mProgress;
            /// <summary>
            /// This frame's share of the total duration, kept current by addKeyFrame. For example,
            /// frames of 1 s and 3 s get 0.25 and 0.75.
            /// </summary>
            public float mFractionOfTotalDuration;
            public float mDuration;
            private float mAnimFactor;
            private float mRemainingTime;

            public KeyFrame(float duration, float animFactor)
            {
                this.mDuration = duration;
                this.mAnimFactor = animFactor;
            }

            // returns overflow if the KeyFrame has ended
            //
            public float update(float elapsedSeconds)
            {
                this.mRemainingTime -= elapsedSeconds;

                // Once time runs out, the progress is pinned at 1 and the time past the end is
                // returned. A remainder of exactly zero returns 0, so the owner moves on only at
                // the next call.
                if (this.mRemainingTime <= 0)
                {
                    this.mProgress = 1;
                    return -this.mRemainingTime;
                }
                
                // The linear fraction elapsed is raised to mAnimFactor. With duration 2 and factor
                // 2, 0.5 s elapsed leaves 1.5, giving 0.25 linear and 0.0625 eased. Factors above
                // 1 start slow; factors below 1 start fast.
                this.mProgress = (this.mDuration - this.mRemainingTime) / this.mDuration;
                if (this.mAnimFactor != 1.0f)
                {
                    this.mProgress = (float)Math.Pow(this.mProgress, this.mAnimFactor);
                }

                return 0;
            }

            /// <summary>
            /// Must run before the frame is used, since mRemainingTime otherwise stays at its
            /// default of 0. start calls it for every frame.
            /// </summary>
            public void reset()
            {
                this.mProgress = 0;
                this.mRemainingTime = this.mDuration;
            }
        }
        
        protected bool mRunning;
        /// <summary>
        /// Index into mKeyFrames. It equals the frame count only briefly at the end of a run,
        /// because that path either stops or restarts the run.
        /// </summary>
        protected int mCurrentFrame;
        /// <summary>
        /// Sum of mFractionOfTotalDuration over the frames already finished in this run.
        /// </summary>
        private float mProgressForPreviousFrames;
        protected List<AnimationBase.KeyFrame> mKeyFrames;
        /// <summary>
        /// Sum of all key frame durations, in seconds.
        /// </summary>
        private float mDuration;
        private bool mLoop;
        private AnimationEndDelegate mAnimationEndDelegate;

        // calls are only meaningful if the animation has started
        //
        protected abstract void updateAnimation(float totalProgress, float frameProgress);

        public float Duration {
            get
            {
                return this.mDuration;
            }
        }

        public bool Loop
        {
            set
            {
                this.mLoop = value;
            }
        }

        public AnimationEndDelegate EndDelegate
        {
            get
            {
                return this.mAnimationEndDelegate;
            }
            set
            {
                this.mAnimationEndDelegate = value;
            }
        }

        public AnimationBase()
        {
            this.mKeyFrames = new List<AnimationBase.KeyFrame>();
        }

        /// <summary>
        /// Requires at least one key frame while running. With two 1 s frames, update(1.3) ends
        /// frame 0 with overflow 0.3 and reports (0.5, 1). It then moves to frame 1 and recurses
        /// with 0.3, which reports (0.5 + 0.3 * 0.5 = 0.65, 0.3).
        /// </summary>
        public virtual void update(float elapsedSeconds)
        {
            if (!this.mRunning)
                return;

            // handle key frame update and call for animation's update mechanism
            //
            AnimationBase.KeyFrame currentKeyFrame = this.mKeyFrames[this.mCurrentFrame];

            float overflow = currentKeyFrame.update(elapsedSeconds);

            // notify animation mechanism about state
            // mProgressForPreviousFrames will be zero when this
            // is the first end-of-frame - just notify about the progress state
            //
            float totalProgress = this.mProgressForPreviousFrames
                + currentKeyFrame.mProgress * currentKeyFrame.mFractionOfTotalDuration;

            this.updateAnimation(totalProgress, currentKeyFrame.mProgress);

            // prepare for next step - use overflow to attend possible delay
            // if a frame ends too fast, even the next one may be finished - in this case
            // we recursively call update, until either the last frame is passed or
            // no overflow remains - a special overflow case is when both happen
            // at the same time
            //
            if (overflow > 0.0f)
            {
                // Each recursion consumes one frame, so a large time step can cross several frames
                // in one call.
                this.mProgressForPreviousFrames += currentKeyFrame.mFractionOfTotalDuration;
                this.nextFrame();
                if (this.mCurrentFrame == this.mKeyFrames.Count)
                {
                    if (!this.mLoop)
                    {
                        this.mRunning = false;
                    }

                    // Here totalProgress is the sum of every frame's fraction, which
                    // floating-point rounding can leave just below 1. This call makes the subclass
                    // end on exactly (1, 1).
                    if (totalProgress < 1)
                    {
                        this.updateAnimation(1, 1);
                    }

                    if (this.mLoop)
                    {
                        // A looping run restarts at frame 0 and never calls the end delegate. Any
                        // leftover overflow is dropped.
                        this.start();
                        return;
                    }
                    else
                    {
                        if (this.mAnimationEndDelegate != null)
                        {
                            this.mAnimationEndDelegate(1);
                        }
                    }
                }
                else
                {
                    this.update(overflow);
                }
            }
        }

        // could be called at stop() time to return the last progress
        //
        public float getTotalProgress()
        {
            // Returns 1 once the index has run past the last frame. Otherwise it returns the same
            // weighted sum that update reports.
            if (this.mCurrentFrame >= this.mKeyFrames.Count)
                return 1;
            AnimationBase.KeyFrame currentKeyFrame = this.mKeyFrames[this.mCurrentFrame];
            return this.mProgressForPreviousFrames + currentKeyFrame.mProgress *
                currentKeyFrame.mFractionOfTotalDuration;
        }

        protected virtual void nextFrame()
        {
            this.mCurrentFrame++;
        }

        /// <summary>
        /// Adding a frame changes the total, so every frame's fraction is recomputed. With a 1 s
        /// frame followed by a 3 s frame, the first frame's share drops from 1 to 0.25.
        /// </summary>
        protected void addKeyFrame(float duration, float animFactor)
        {
            this.mKeyFrames.Add(new AnimationBase.KeyFrame(duration, animFactor));
            this.mDuration += duration;

            // update fraction of total duration for all frames
            //
            foreach (AnimationBase.KeyFrame frame in this.mKeyFrames)
            {
                frame.mFractionOfTotalDuration = frame.mDuration / this.mDuration;
            }
        }

        /// <summary>
        /// Clears frames and total duration. Subclasses call it from init before adding new frames.
        /// </summary>
        protected void resetKeyFrames()
        {
            this.mKeyFrames.Clear();
            this.mDuration = 0;
        }

        /// <summary>
        /// Resets every frame and the progress sum. Overrides must call this before reading
        /// mCurrentFrame, which is 0 afterwards.
        /// </summary>
        public virtual void start()
        {
            this.mRunning = true;
            this.mProgressForPreviousFrames = 0;
            foreach (AnimationBase.KeyFrame frame in this.mKeyFrames)
            {
                frame.reset();
            }
            this.mCurrentFrame = 0;            
        }

        public virtual void stop()
        {
            // Only a running animation reports; the delegate gets the progress reached, such as
            // 0.65 in the two-frame example above. While running, mCurrentFrame is a valid index,
            // because reaching the end either stops or restarts the run.
            if (this.mRunning)
            {
                this.mRunning = false;

                if (this.mAnimationEndDelegate != null)
                {
                    AnimationBase.KeyFrame currentKeyFrame = this.mKeyFrames[this.mCurrentFrame];
                    this.mAnimationEndDelegate(this.mProgressForPreviousFrames
                        + currentKeyFrame.mProgress
                        * currentKeyFrame.mFractionOfTotalDuration);
                }
            }
        }

        public bool isRunning()
        {
            return this.mRunning;
        }
    }
}
