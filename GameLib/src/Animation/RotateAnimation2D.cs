/*
 * Turns one 2D target through chained rotation keyframes, each an absolute angle formed by adding
 * a delta to the previous keyframe, starting from a supplied initial rotation. start snaps the
 * target to that initial rotation, updateAnimation interpolates linearly within the current
 * keyframe, and nextFrame moves to the next segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace GameLib.Animation
{
	public class RotateAnimation2D : AnimationBase
	{
		protected RotateAnimationTarget2D mTarget;

		private List<float> mRotations;

		private float mInitialRotation;
		private float mBeginRotation;
		private float mEndRotation;

		public RotateAnimation2D()
		{
			mRotations = new List<float>();
		}

		/// <summary>
		/// Example: initialRotation 0 with rotations 1 and 0.5 gives keyframe angles 1 and 1.5.
		/// </summary>
		public void rotateBy(RotateAnimationTarget2D target, float duration, float animFactor, float initialRotation, params float[] rotations)
		{
			init(target, initialRotation);
			addRotateBy(duration, animFactor, rotations);
			start();
		}

		public void init(RotateAnimationTarget2D target, float initialRotation)
		{
			// Clearing lets one instance be reused without earlier keyframes accumulating.
			mRotations.Clear();

			mTarget = target;

			mInitialRotation = initialRotation;

			resetKeyFrames();
		}

		public override void start()
		{
			base.start();

			mBeginRotation = mInitialRotation;
			// The target is set to the given initial rotation, not kept at its current angle, so a
			// mismatch would jump at start.
			mTarget.Rotation = mBeginRotation;
			mEndRotation = mRotations[mCurrentFrame];
		}

		protected override void nextFrame()
		{
			base.nextFrame();

			mBeginRotation = mEndRotation;

			// Past the final keyframe, the end rotation is left as it was.
			if (mCurrentFrame < mRotations.Count)
			{
				mEndRotation = mRotations[mCurrentFrame];
			}
		}

		protected override void updateAnimation(float totalProgress, float frameProgress)
		{
			mTarget.Rotation = mBeginRotation + (mEndRotation - mBeginRotation) * frameProgress;
		}

		public void addRotateBy(float duration, float animFactor, params float[] rotations)
		{
			foreach (float rotation in rotations)
			{
				addKeyFrame(duration, animFactor);

				float lastRotation = mRotations.Count == 0 ? mInitialRotation : mRotations[mRotations.Count - 1];

				mRotations.Add(lastRotation + rotation);
			}
		}
	}
}
