/*
 * Moves several 3D targets in lockstep through a shared chain of keyframes, where each keyframe
 * offsets every target by the same vector from that target's own previous keyframe position. init
 * records each target's current Pos as its starting point and clears the keyframes, so it must run
 * before any addMoveBy call. The addMoveBy variants append one base keyframe per move and extend
 * every target's position list. start loads the first segment's end positions, updateAnimation
 * interpolates each target between its segment start and end, and nextFrame chains the segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace GameLib.Animation
{
	public class MultiMoveAnimation3D : AnimationBase
	{
		/// <summary>
		/// Indexed in parallel with mPositions, mStartPositions and mEndPositions, so index i
		/// always refers to the same target in all four arrays.
		/// </summary>
		protected MoveAnimationTarget3D[] mTargets;

		/// <summary>
		/// One list of absolute positions per target, where entry k is where that target should be
		/// at the end of keyframe k.
		/// </summary>
		private List<Vector3>[] mPositions;

		/// <summary>
		/// Hold the start and end of the current segment for each target; init seeds the starts
		/// from the targets, and nextFrame later replaces them with the previous ends.
		/// </summary>
		private Vector3[] mStartPositions;
		private Vector3[] mEndPositions;

		public MultiMoveAnimation3D()
		{
		}

		/// <summary>
		/// Example: a target at (0,0,0) with moves (1,0,0) and (0,2,0) gets keyframe positions
		/// (1,0,0) and then (1,2,0).
		/// </summary>
		public void moveBy(MoveAnimationTarget3D target, float duration, float animFactor, params Vector3[] moves)
		{
			init(target);
			addMoveBy(duration, animFactor, moves);
			start();
		}

		/// <summary>
		/// Positions are captured here rather than in start, so moving a target between init and
		/// start does not change its keyframes.
		/// </summary>
		public void init(params MoveAnimationTarget3D[] target)
		{
			mTargets = target;

			mPositions = new List<Vector3>[mTargets.Length];
			mStartPositions = new Vector3[mTargets.Length];

			for (int i = 0; i < mTargets.Length; ++i)
			{
				mStartPositions[i] = mTargets[i].Pos;
				mPositions[i] = new List<Vector3>();
			}
			resetKeyFrames();
		}

		public override void start()
		{
			base.start();
			mEndPositions = new Vector3[mTargets.Length];

			for (int i = 0; i < mEndPositions.Length; ++i)
			{
				// A keyframe must already have been added, or this index is out of range.
				mEndPositions[i] = mPositions[i][mCurrentFrame];
			}
		}

		protected override void updateAnimation(float totalProgress, float frameProgress)
		{
			for (int i = 0; i < mTargets.Length; ++i )
			{
				Vector3 startPos = mStartPositions[i];
				Vector3 eng = mEndPositions[i];

				// Linear interpolation per axis; for example, start X 2, end X 6 and frameProgress
				// 0.25 give X = 2 + 4 * 0.25 = 3.
				mTargets[i].setPos(startPos.X + (eng.X - startPos.X) * frameProgress, startPos.Y + (eng.Y - startPos.Y) * frameProgress, startPos.Z + (eng.Z - startPos.Z) * frameProgress);
			}
		}

		public void addMoveBy(float duration, float animFactor, params Vector3[] moves)
		{
			foreach (Vector3 move in moves)
			{
				addKeyFrame(duration, animFactor);

				for (int i = 0; i < mTargets.Length; ++i)
				{
					// The first move is relative to the init-time position, and each later move is
					// relative to the previous keyframe.
					Vector3 lastPostion = mPositions[i].Count == 0 ? mStartPositions[i] : mPositions[i][mPositions[i].Count - 1];
					mPositions[i].Add(lastPostion + move);
				}
			}
		}

		/// <summary>
		/// The X, Y and Z variants keep the other two axes of the previous position unchanged.
		/// </summary>
		public void addMoveByX(float duration, float animFactor, params float[] xMoves)
		{
			foreach (float move in xMoves)
			{
				addKeyFrame(duration, animFactor);

				for (int i = 0; i < mTargets.Length; ++i)
				{
					Vector3 lastPostion = mPositions[i].Count == 0 ? mStartPositions[i] : mPositions[i][mPositions[i].Count - 1];
					mPositions[i].Add(new Vector3(lastPostion.X + move, lastPostion.Y, lastPostion.Z));
				}
			}
		}

		public void addMoveByY(float duration, float animFactor, params float[] yMoves)
		{
			foreach (float move in yMoves)
			{
				addKeyFrame(duration, animFactor);

				for (int i = 0; i < mTargets.Length; ++i)
				{
					Vector3 lastPostion = mPositions[i].Count == 0 ? mStartPositions[i] : mPositions[i][mPositions[i].Count - 1];
					mPositions[i].Add(new Vector3(lastPostion.X, lastPostion.Y + move, lastPostion.Z));
				}
			}
		}

		public void addMoveByZ(float duration, float animFactor, params float[] zMoves)
		{
			foreach (float move in zMoves)
			{
				addKeyFrame(duration, animFactor);

				for (int i = 0; i < mTargets.Length; ++i)
				{
					Vector3 lastPostion = mPositions[i].Count == 0 ? mStartPositions[i] : mPositions[i][mPositions[i].Count - 1];
					mPositions[i].Add(new Vector3(lastPostion.X, lastPostion.Y, lastPostion.Z + move));
				}
			}
		}

		protected override void nextFrame()
		{
			base.nextFrame();

			for (int i = 0; i < mTargets.Length; ++i)
			{
				// Each new segment begins where the previous one ended, so the motion has no jump
				// at keyframe boundaries.
				mStartPositions[i] = mEndPositions[i];

				// After the last keyframe the end stays as it was, which avoids indexing past the
				// list.
				if (mCurrentFrame < mPositions[i].Count)
				{
					mEndPositions[i] = mPositions[i][mCurrentFrame];
				}
			}
		}
	}
}
