/*
 * Moves one or more 2D targets together through a chain of keyframe sections. init records each
 * target's current position as the first start point. The addMoveBy methods append one section per
 * move, and each move is applied to every target, so the targets keep their offsets to one
 * another. start loads the first end points. The base class then calls updateAnimation to
 * interpolate between start and end points, and nextFrame to advance them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace GameLib.Animation
{
    public class MultiMoveAnimation2D : AnimationBase
    {
        protected MoveAnimationTarget2D[] mTargets;

        /// <summary>
        /// For each target, the absolute end position of every section, indexed by section number.
        /// </summary>
        private List<Vector2>[] mPositions;

        /// <summary>
        /// Per target, the start and end position of the section now playing.
        /// </summary>
        private Vector2[] mStartPositions;
        private Vector2[] mEndPositions;

        public MultiMoveAnimation2D()
        {
        }

        public void moveBy(MoveAnimationTarget2D target, float duration, float animFactor, params Vector2[] moves)
        {
            // Wraps the single target in a one-element array through the params parameter.
            init(target);
            addMoveBy(duration, animFactor, moves);
            start();
        }

        /// <summary>
        /// Replaces all targets and clears every recorded position, so moves must be added again
        /// after calling this.
        /// </summary>
        public void init(params MoveAnimationTarget2D[] targets)
        {
            mTargets = targets;
            mPositions = new List<Vector2>[mTargets.Length];
            mStartPositions = new Vector2[mTargets.Length];
            for (int i = 0; i < mTargets.Length; i++)
            {
                // Read here, not in start, so the first section begins from where each target
                // stands when init is called.
                mStartPositions[i] = mTargets[i].Pos;
                mPositions[i] = new List<Vector2>();
            }

            resetKeyFrames();
        }

        public override void start()
        {
            base.start();

            mEndPositions = new Vector2[mTargets.Length];
            for (int i = 0; i < mEndPositions.Length; i++)
            {
                // mPositions[i] must already hold at least one entry, or this indexes out of
                // range.
                mEndPositions[i] = mPositions[i][mCurrentFrame];
            }
        }

        protected override void updateAnimation(float totalProgress, float frameProgress)
        {
            for (int i = 0; i < mTargets.Length; i++)
            {
                Vector2 startPos = mStartPositions[i];
                Vector2 endPos = mEndPositions[i];
                // Sets each target to start + (end - start) * frameProgress. For example, from
                // (0,0) to (10,4) at 0.25 this gives (2.5,1).
                mTargets[i].setPos(startPos.X + (endPos.X - startPos.X) * frameProgress,
                    startPos.Y + (endPos.Y - startPos.Y) * frameProgress);
            }
        }

        public void addMoveBy(float duration, float animFactor, params Vector2[] moves)
        {
            foreach (Vector2 move in moves)
            {
                // One base section is added per move, keeping the section count equal to each
                // target's position count.
                addKeyFrame(duration, animFactor);

                for (int i = 0; i < mTargets.Length; i++)
                {
                    // Moves add up. A target at (10,20) given moves (5,0) and (0,-3) gets ends
                    // (15,20) and then (15,17).
                    Vector2 oldPos = mPositions[i].Count == 0 ?
                        mStartPositions[i] : mPositions[i][mPositions[i].Count - 1];
                    mPositions[i].Add(oldPos + move);
                }
            }
        }

        public void addMoveByX(float duration, float animFactor, params float[] xMoves)
        {
            foreach (float move in xMoves)
            {
                addKeyFrame(duration, animFactor);

                for (int i = 0; i < mTargets.Length; i++)
                {
                    Vector2 oldPos = mPositions[i].Count == 0 ?
                        mStartPositions[i] : mPositions[i][mPositions[i].Count - 1];
                    // Same as addMoveBy, but only X changes.
                    mPositions[i].Add(new Vector2(oldPos.X + move, oldPos.Y));
                }
            }
        }

        public void addMoveByY(float duration, float animFactor, params float[] yMoves)
        {
            foreach (float move in yMoves)
            {
                addKeyFrame(duration, animFactor);

                for (int i = 0; i < mTargets.Length; i++)
                {
                    Vector2 oldPos = mPositions[i].Count == 0 ?
                        mStartPositions[i] : mPositions[i][mPositions[i].Count - 1];
                    // Same as addMoveBy, but only Y changes.
                    mPositions[i].Add(new Vector2(oldPos.X, oldPos.Y + move));
                }
            }
        }

        protected override void nextFrame()
        {
            base.nextFrame();
            for (int i = 0; i < mTargets.Length; i++)
            {
                // The finished section's end becomes the next start.
                mStartPositions[i] = mEndPositions[i];
                // Past the last section, the end position is left as it is rather than indexed out
                // of range.
                if (mCurrentFrame < mPositions[i].Count)
                {
                    mEndPositions[i] = mPositions[i][mCurrentFrame];
                }
            }
        }
    }
}
