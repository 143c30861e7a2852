/*
 * Plays keyframes forward in time through a shared cursor, mNextKeyframe, over one bone array.
 * Update applies only the keyframes between the old cursor and the new position. The
 * CurrentPosition setter resets every bone to identity and replays from the first keyframe. So
 * after any call, each bone holds the transform of the latest keyframe at or before mPosition, or
 * identity if it has none yet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace GameLib.Avatar
{
    /// <summary>
    /// Plays a custom avatar animation (CustomAvatarAnimationData): each bone takes the transform
    /// of the last keyframe reached for it. Without loop, the position stops exactly at Length.
    /// </summary>
    public class CustomAvatarAnimationPlayer : IAvatarAnimation
    {
        private readonly string mName;
        private readonly TimeSpan mLength;
        private readonly List<AvatarKeyFrame> mKeyframes;
        private readonly Matrix[] mBoneTransforms;
        private readonly ReadOnlyCollection<Matrix> mReadOnlyBones;
        private TimeSpan mPosition;
        /// <summary>
        /// Index of the first keyframe not yet applied; every keyframe before it has Time &lt;=
        /// mPosition.
        /// </summary>
        private int mNextKeyframe;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, List<AvatarKeyFrame> keyframes)
        {
            mName = name;
            mLength = length;
            // Sorting a copy leaves the caller's list in its own order and lets applyKeyframes
            // stop at the first keyframe later than the position.
            mKeyframes = new List<AvatarKeyFrame>(keyframes);
            mKeyframes.Sort((a, b) => a.Time.CompareTo(b.Time));
            mBoneTransforms = new Matrix[AvatarRenderer.BoneCount];
            // The read-only wrapper is built once over the same array, so callers see each later
            // bone change through BoneTransforms.
            mReadOnlyBones = new ReadOnlyCollection<Matrix>(mBoneTransforms);
            // Going through the setter fills the bones with identity and applies the keyframes at
            // time zero.
            CurrentPosition = TimeSpan.Zero;
        }

        public string Name
        {
            get { return mName; }
        }

        public TimeSpan Length
        {
            get { return mLength; }
        }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get { return mReadOnlyBones; }
        }

        /// <summary>
        /// Setting the position replays the keyframes from the start up to it.
        /// </summary>
        public TimeSpan CurrentPosition
        {
            get { return mPosition; }
            set
            {
                mPosition = value;
                mNextKeyframe = 0;
                for (int i = 0; i < mBoneTransforms.Length; i++)
                {
                    mBoneTransforms[i] = Matrix.Identity;
                }
                applyKeyframes();
            }
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = mPosition + elapsedAnimationTime;
            if (position >= mLength)
            {
                // Example: with Length 2 s, position 1.5 s and 1 s elapsed, the new position is
                // 2.5 s, which wraps to 0.5 s. The setter replays from the start, since the cursor
                // cannot move back.
                if (loop)
                {
                    // Past the end the animation starts over.
                    CurrentPosition = TimeSpan.FromTicks(position.Ticks % mLength.Ticks);
                    return;
                }
                // Clamping to Length still applies the keyframes at exactly Length.
                position = mLength;
            }
            mPosition = position;
            applyKeyframes();
        }

        private void applyKeyframes()
        {
            // Because the keyframes are sorted, the loop ends at the first one past mPosition, and
            // the next Update resumes there.
            while (mNextKeyframe < mKeyframes.Count && mKeyframes[mNextKeyframe].Time <= mPosition)
            {
                AvatarKeyFrame keyframe = mKeyframes[mNextKeyframe++];
                // A keyframe whose Bone is outside 0..BoneCount-1 changes nothing, but the cursor
                // still moves past it.
                if (keyframe.Bone >= 0 && keyframe.Bone < mBoneTransforms.Length)
                {
                    mBoneTransforms[keyframe.Bone] = keyframe.Transform;
                }
            }
        }
    }
}
