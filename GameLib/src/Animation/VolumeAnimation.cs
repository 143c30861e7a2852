/*
 * Moves an audio category's volume through absolute per-frame target values, using AnimationBase
 * for the timing. init sets the target and starting volume and clears the frames, and addVolumes
 * or addChangeVolumeBy append one key frame per value. start applies the initial volume at once
 * before interpolating toward the first target. nextFrame passes each frame's target on as the
 * next frame's starting point, and updateAnimation writes the interpolated volume to the category
 * on each tick.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;


namespace GameLib.Animation
{
    public class VolumeAnimation : AnimationBase
    {
        /// <summary>
        /// Marker value for addVolumes: a frame given this value holds the previous target instead
        /// of changing it.
        /// </summary>
        public const float NO_VOLUME_CHANGE = float.PositiveInfinity;

        protected AudioCategory mTarget;
        /// <summary>
        /// Absolute target volume at the end of each key frame. init and the add methods keep
        /// exactly one entry per frame.
        /// </summary>
        private List<float> mVolumes;

        protected float mInitialVolume;
        private float mBeginVolume;
        private float mEndVolume;
        protected float mCurrentVolume; // only use when !mRunning

        public float CurrentVolume
        {
            get
            {
                return this.mCurrentVolume;
            }
        }

        public VolumeAnimation()
        {
            this.mVolumes = new List<float>();
        }

        // single shot default behaviour (can also be achieved
        // by init, addVolumes, start)
        //
        public void changeVolume(AudioCategory target,
            float duration, float animFactor, float initialVolume, params float[] volumes)
        {
            this.init(target, initialVolume);
            this.addVolumes(duration, animFactor, volumes);
            this.start();
        }

        // preparations
        //
        public void init(AudioCategory target, float initialVolume)
        {
            // Clears volumes and key frames together so the two stay paired.
            this.mVolumes.Clear();
            this.mTarget = target;
            this.mInitialVolume = initialVolume;
            this.mCurrentVolume = initialVolume;
            this.resetKeyFrames();
        }

        public override void start()
        {
            base.start();

            this.mBeginVolume = this.mInitialVolume;
            this.mTarget.SetVolume(this.mBeginVolume);
            this.mCurrentVolume = this.mBeginVolume;
            // Requires at least one added volume. The category jumps to the initial volume before
            // the first frame runs.
            this.mEndVolume = this.mVolumes[this.mCurrentFrame];
        }

        protected override void nextFrame()
        {
            base.nextFrame();

            this.mBeginVolume = this.mEndVolume;
            // After the last frame, begin equals end, so a final updateAnimation(1, 1) keeps the
            // last target.
            if (this.mCurrentFrame < this.mVolumes.Count)
            {
                this.mEndVolume = this.mVolumes[this.mCurrentFrame];
            }
        }

        protected override void updateAnimation(float totalProgress, float frameProgress)
        {
            this.mCurrentVolume = this.mBeginVolume + (this.mEndVolume - this.mBeginVolume) * frameProgress;
            this.mTarget.SetVolume(this.mCurrentVolume);
        }

        // VolumeAnimation defines absolute volume target values
        //
        // if VolumeAnimation.NO_VOLUME_CHANGE is passed, we will set the
        // envelope value (the volume itself) to the last associated value
        // - for the first key frame, this will be initialVolume (init)
        //
        public void addVolumes(float duration, float animFactor, params float[] volumes)
        {
            foreach (float x in volumes)
            {
                this.addKeyFrame(duration, animFactor);

                // Example: initial volume 0.5 with values 1.0, NO_VOLUME_CHANGE, 0 stores 1.0,
                // 1.0, 0. That rises, holds for one frame, then fades out.
                if (x == VolumeAnimation.NO_VOLUME_CHANGE)
                {
                    this.mVolumes.Add(this.mVolumes.Count == 0 ? this.mInitialVolume
                        : this.mVolumes[this.mVolumes.Count - 1]);
                }
                else
                {
                    this.mVolumes.Add(x);
                }
            }
        }

        // relative alternative
        public void addChangeVolumeBy(float duration, float animFactor, params float[] volumes)
        {
            foreach (float x in volumes)
            {
                this.addKeyFrame(duration, animFactor);
                // Each step adds to the previous target. Starting from 0.5, steps 0.2 and 0.2
                // store 0.7 and 0.9.
                float previous = this.mVolumes.Count == 0 ? this.mInitialVolume
                        : this.mVolumes[this.mVolumes.Count - 1];

                this.mVolumes.Add(previous + x);
            }
        }
    }
}
