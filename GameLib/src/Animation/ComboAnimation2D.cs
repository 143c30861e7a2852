/*
 * Groups several animations so they run as one. Starting or stopping the group starts or stops
 * every added child, and each update passes the elapsed time to all children while the group is
 * running.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GameLib.Animation
{
    public class ComboAnimation2D : AnimationBase
    {
        private List<AnimationBase> mAnimations;

        public ComboAnimation2D()
            : base()
        {
            mAnimations = new List<AnimationBase>();
        }

        public void addAnimation(AnimationBase animation)
        {
            mAnimations.Add(animation);
        }

        /// <summary>
        /// Children get time only while the group itself runs, so a stopped group freezes all of
        /// them even if a child was started on its own.
        /// </summary>
        public override void update(float elapsedSeconds)
        {
            if (!mRunning)
            {
                return;
            }
            foreach (AnimationBase animation in mAnimations)
            {
                animation.update(elapsedSeconds);
            }
        }

        public override void start()
        {
            base.start();
            foreach (AnimationBase animation in mAnimations)
            {
                animation.start();
            }
        }

        public override void stop()
        {
            base.stop();
            foreach (AnimationBase animation in mAnimations)
            {
                animation.stop();
            }
        }

        protected override void updateAnimation(float totalProgress, float frameProgress)
        {
        }
    }
}
