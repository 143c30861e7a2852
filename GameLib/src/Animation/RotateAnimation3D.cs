/*
 * Rotates a 3D target about one axis, fixed at construction, through keyframe angles stored as
 * running totals of relative steps. AnimationBase supplies timing through nextFrame and
 * updateAnimation. This class keeps only the begin and end angle of the current frame and
 * interpolates linearly between them. Call init, then addRotateBy, then start, or call rotateBy to
 * do all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using GameLib.Scene;

namespace GameLib.Animation
{
    public class RotateAnimation3D : AnimationBase
    {
        public enum Axis { X, Y, Z };

        protected RotateAnimationTarget3D mTarget;
        Axis mAxis;

        /// <summary>
        /// Absolute angles, one per keyframe, resolved when they are added.
        /// </summary>
        List<float> mRotations;
        float mInitialRotation;
        float mBeginRotation;
        float mEndRotation;


        public RotateAnimation3D(Axis axis) : base()
        {
            mAxis = axis;
            mRotations = new List<float>();
        }

        /// <summary>
        /// Prepares and starts animation.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="duration">In seconds</param>
        /// <param name="initialRotation"></param>
        /// <param name="rotations"></param>
        public void rotateBy(RotateAnimationTarget3D target, float duration, float animFactor,
            float initialRotation, params float[] rotations)
        {
            init(target, initialRotation);
            addRotateBy(duration, animFactor, rotations);
            start();
        }
        
        /// <summary>
        /// Resets all frames and goes back to square ONE. :)
        /// </summary>
        /// <param name="target"></param>
        /// <param name="initialRotation"></param>
        public void init(RotateAnimationTarget3D target, float initialRotation)
        {
            mRotations.Clear();
            mTarget = target;
            mInitialRotation = initialRotation;
            resetKeyFrames();
        }

        public override void start()
        {
            base.start();   // Very important, do not remove.
            mBeginRotation = mInitialRotation;
            // Snaps the target to the initial rotation on every start, before any update.
            mTarget.setRotation(mAxis, mInitialRotation);
            mEndRotation = mRotations[mCurrentFrame];
        }

        protected override void nextFrame()
        {
            base.nextFrame(); // Very important, do not remove.
            mBeginRotation = mEndRotation;
            // After the last frame the end angle stays put, so begin equals end and updates hold
            // the final angle.
            if (mCurrentFrame < mRotations.Count)
                mEndRotation = mRotations[mCurrentFrame];
        }

        protected override void updateAnimation(float totalProgress, float frameProgress)
        {
            // Linear blend: begin 90 and end 180 at frameProgress 0.25 give 112.5.
            mTarget.setRotation(mAxis, mBeginRotation 
                + ((mEndRotation - mBeginRotation) * frameProgress));
        }

        public void addRotateBy(float duration, float animFactor, params float[] rotations)
        {
            foreach (float rotation in rotations)
            {
                addKeyFrame(duration, animFactor);
                // Last rotation or initial rotation.
                float finalRotation = mRotations.Count == 0 ? mInitialRotation : mRotations[mRotations.Count - 1];
                mRotations.Add(finalRotation + rotation);
            }
        }

    } // end class RotateAnimation3D
} // end namespace
