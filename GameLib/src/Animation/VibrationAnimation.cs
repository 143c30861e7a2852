using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameLib.Animation
{
    /// <summary>
    /// Animates the rumble of one gamepad, with X as the left motor and Y as the right motor. Each
    /// keyframe section added through addKeyFrame gets exactly one entry in mVibrations. The two
    /// lists are matched by index through mCurrentFrame.
    /// </summary>
    public class VibrationAnimation : AnimationBase
    {
        #region static values

        /// <summary>
        /// A vibration which represents "don't change the current Vibration".
        /// </summary>
        public static readonly Vector2 NO_VIBRATION_CHANGE = new Vector2(float.PositiveInfinity, float.PositiveInfinity);

        #endregion

        #region members

        /// <summary>
        /// the vibration target
        /// </summary>
        protected PlayerIndex mTarget;

        /// <summary>
        /// all vibrations 
        /// </summary>
        private List<Vector2> mVibrations;

        /// <summary>
        /// the initial vibration
        /// </summary>
        protected Vector2 mInitialVibration;

        /// <summary>
        /// the vibration the current animation section begins with
        /// </summary>
        private Vector2 mBeginVibration;

        /// <summary>
        /// the vibration the current animation section ends with
        /// </summary>
        private Vector2 mEndVibration;

        /// <summary>
        /// the current vibration
        /// </summary>
        protected Vector2 mCurrentVibration;

        #endregion

        #region properties

        public Vector2 CurrentVibration
        {
            get { return mCurrentVibration; }
        }

        #endregion

        #region methods

        #region public

        /// <summary>
        /// Initializes the animation
        /// </summary>
        public VibrationAnimation()
        {
            mVibrations = new List<Vector2>();
        }
       

        /// <summary>
        /// this method changes the vibration of a specified player.you can add multiple
        /// vibrations to animate.for further information about vibrations and vibration
        /// formats,see GameLib.AnimationBase.addKeyFrame.
        /// </summary>
        /// <param name="target">the vibration target</param>
        /// <param name="duration">total animation duration</param>
        /// <param name="animFactor">animation factor</param>
        /// <param name="initialVibration">the initial vibration</param>
        /// <param name="vibrations">the vibrations to add</param>
        public void changeVibration(PlayerIndex target, float duration, float animFactor, Vector2 initialVibration, params Vector2[] vibrations)
        {
            // init clears earlier sections, so this replaces any queued animation instead of
            // appending to it.
            init(target, initialVibration);
            addVibration(duration, animFactor, vibrations);
            start();
        }

        /// <summary>
        /// this method inits the animation for the specified target using the commited initial vibration.
        /// this method also clears all animation sections.
        /// this method doesn't start the animation.you can add keyframe sections to animate.
        /// for further information about vibrations and vibration formats,
        /// see GameLib.AnimationBase.addKeyFrame.
        /// </summary>
        /// <param name="target">the vibration target</param>
        /// <param name="initialVibration">the initial vibration</param>
        public void init(PlayerIndex target, Vector2 initialVibration)
        {
            // Vibrations and keyframes are reset together so their indices stay aligned.
            mVibrations.Clear();
            mTarget = target;
            mInitialVibration = initialVibration;
            mCurrentVibration = initialVibration;
            resetKeyFrames();
        }

        /// <summary>
        /// this method starts the animation.you can't add additional vibrations
        /// or keyframe sections after you started the animation.
        /// </summary>
        public override void start()
        {
            base.start();

            // The animation begins from the initial vibration, not from the pad's current state.
            // The motors are set at once, so they are already at the start level before the first
            // update.
            mBeginVibration = mInitialVibration;
            Microsoft.Xna.Framework.Input.GamePad.SetVibration(mTarget, mBeginVibration.X, mBeginVibration.Y);
            mCurrentVibration = mBeginVibration;
            // Indexes mVibrations with the frame base.start() leaves current. Starting with no
            // vibrations added throws.
            mEndVibration = mVibrations[mCurrentFrame];
        }
        #endregion

        #region protected

        /// <summary>
        /// see GameLib.AnimationBase.nextFrame
        /// </summary>
        protected override void nextFrame()
        {
            base.nextFrame();
            // The previous end becomes the next begin, so consecutive sections join without a
            // jump.
            mBeginVibration = mEndVibration;
            // After the last section mCurrentFrame is past the list. The last end vibration is
            // then kept.
            if (mCurrentFrame < mVibrations.Count)
            {
                mEndVibration = mVibrations[mCurrentFrame];
            }
        }

        /// <summary>
        /// see GameLib.AnimationBase.updateAnimation
        /// </summary>
        /// <param name="totalProgress">the progress of all keyframe sections</param>
        /// <param name="frameProgress">the progress of the current keyframe section</param>
        protected override void updateAnimation(float totalProgress, float frameProgress)
        {
            // Linear blend per motor. For example, begin (0.2, 0) and end (1, 0.5) at
            // frameProgress 0.5 give (0.6, 0.25).
            mCurrentVibration.X = (float)(mBeginVibration.X + (mEndVibration.X - mBeginVibration.X) * frameProgress);
            mCurrentVibration.Y = (float)(mBeginVibration.Y + (mEndVibration.Y - mBeginVibration.Y) * frameProgress);
            // The motors are set on every update, so for this player they replace any SetVibration
            // made elsewhere while the animation runs.
            Microsoft.Xna.Framework.Input.GamePad.SetVibration(mTarget, mCurrentVibration.X, mCurrentVibration.Y);
        }

        #endregion

        #region multi animation

        /// <summary>
        /// this method adds multiple animation sections using the same given duration and animation factor.
        /// you can't add vibrations or keyframe sections if the animation has already
        /// been started.
        /// for further information about vibrations and vibration formats,see GameLib.AnimationBase.addKeyFrame.
        /// </summary>
        /// <param name="duration">duration the duration of each added sections</param>
        /// <param name="animFactor">animFactor animation factor for each added section</param>
        /// <param name="vibrations">vibrations tthe vibrations for each added section</param>
        public void addVibration(float duration, float animFactor, params Vector2[] vibrations)
        {
            foreach (Vector2 v in vibrations)
            {
                addKeyFrame(duration, animFactor);
                // The infinity marker is compared exactly. It is replaced by the last queued
                // vibration, or by the initial one if none is queued yet, so the section holds the
                // level instead of sending infinity to the pad.
                if (v == NO_VIBRATION_CHANGE)
                {
                    mVibrations.Add(
                        (mVibrations.Count == 0) ?
                        mInitialVibration :
                        mVibrations[mVibrations.Count - 1]);
                }
                else
                {
                    mVibrations.Add(v);
                }
            }
        }

        /// <summary>
        /// same as GameLib.VibrationAnimation.addVibration,but adds vibrations relative
        /// to the current vibration.
        /// </summary>
        public void addChangeVibrationBy(float duration, float animFactor, params Vector2[] vibrations)
        {
            Vector2 v;
            foreach (Vector2 vibration in vibrations)
            {
                addKeyFrame(duration, animFactor);
                // Offsets chain from the last queued vibration, not from the live one. For
                // example, initial (0.2, 0.2) with deltas (0.3, 0) and (0, 0.1) queues (0.5, 0.2)
                // and then (0.5, 0.3).
                v = (mVibrations.Count == 0) ? mInitialVibration : mVibrations[mVibrations.Count - 1];

                mVibrations.Add(v + vibration);
            }
        }
        #endregion
        #endregion
    }
}
