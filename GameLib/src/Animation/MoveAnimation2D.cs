/*
 * Moves a 2D target through keyframe positions, one per base keyframe, while AnimationBase drives
 * timing through nextFrame and updateAnimation. A position can be absolute, set on one axis only,
 * or relative to the last position already queued. Relative positions are resolved when they are
 * added, not when they play. A KEEP coordinate leaves that axis at whatever the target holds at
 * each update, and a frame equal to NO_MOVE leaves the target untouched for its duration. The
 * required order is init, then the add methods, then start, and move does all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GameLib.Scene;

namespace GameLib.Animation
{
    public class MoveAnimation2D : AnimationBase
    {
        /// <summary>
        /// Both components are KEEP, so any frame built with KEEP on both axes equals NO_MOVE and
        /// acts as a pause.
        /// </summary>
        public static readonly Vector2 NO_MOVE = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
        public const float KEEP = float.PositiveInfinity;

        protected MoveAnimationTarget2D mTarget;

        List<Vector2> mPositions;
        /// <summary>
        /// Start of the current frame. init sets it from target.Pos and nextFrame moves it forward;
        /// start does not reset it.
        /// </summary>
        Vector2 mStartPos;
        Vector2 mEndPos;


        public MoveAnimation2D() : base()
        {
            mPositions = new List<Vector2>();
        }


        /// <summary>
        /// Prepares and starts animation.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="duration">In seconds</param>
        public void move(MoveAnimationTarget2D target, float duration, float animFactor,
            params Vector2[] positions)
        {
            init(target);
            addPositions(duration, animFactor, positions);
            start();
        }

        /// <summary>
        /// Resets all frames and sets starting position to the target's current position.
        /// </summary>
        public virtual void init(MoveAnimationTarget2D target)
        {
            mPositions.Clear();
            mTarget = target;
            // Captured at init, not at start, so relative moves added afterwards are measured from
            // where the target was when init ran.
            mStartPos = target.Pos;
            resetKeyFrames();
        }

        public override void start()
        {
            base.start();   // Very important, do not remove.
            mEndPos = mPositions[mCurrentFrame];
        }

        protected override void nextFrame()
        {
            base.nextFrame(); // Very important, do not remove.
            // A NO_MOVE frame keeps the previous start. Otherwise, KEEP axes take the target's
            // live coordinate: an end of (KEEP, 50) with the target at x 12 gives a start of (12,
            // 50).
            if (mEndPos != NO_MOVE)
                mStartPos = new Vector2(mEndPos.X == KEEP ? mTarget.Pos.X : mEndPos.X,
                    mEndPos.Y == KEEP ? mTarget.Pos.Y : mEndPos.Y);
            if (mCurrentFrame < mPositions.Count)
                mEndPos = mPositions[mCurrentFrame];
        }

        protected override void updateAnimation(float totalProgress, float frameProgress)
        {
            if (mEndPos != NO_MOVE)
            {
                Vector2 currPos = mTarget.Pos;
                float newX;
                float newY;
                // A KEEP axis writes back the target's current value, so changes made to that axis
                // elsewhere survive.
                if (mEndPos.X == KEEP) newX = currPos.X;
                else newX = mStartPos.X + ((mEndPos.X - mStartPos.X) * frameProgress);
                if (mEndPos.Y == KEEP) newY = currPos.Y;
                else newY = mStartPos.Y + ((mEndPos.Y - mStartPos.Y) * frameProgress);

                mTarget.setPos(newX, newY);
            }
        }


        //**********************
        //* POSITION FRAMES
        //**********************

        public void addPositions(float duration, float animFactor, params Vector2[] positions)
        {
            foreach (Vector2 pos in positions)
            {
                addKeyFrame(duration, animFactor);
                mPositions.Add(pos);
            }
        }
        /// <summary>
        /// The X value is absolute and Y is marked KEEP; addPositionsY does the same for the other
        /// axis.
        /// </summary>
        public void addPositionsX(float duration, float animFactor, params float[] xPositions)
        {
            foreach (float xPos in xPositions)
            {
                addKeyFrame(duration, animFactor);
                mPositions.Add(new Vector2(xPos, KEEP));
            }
        }
        public void addPositionsY(float duration, float animFactor, params float[] yPositions)
        {
            foreach (float yPos in yPositions)
            {
                addKeyFrame(duration, animFactor);
                mPositions.Add(new Vector2(KEEP, yPos));
            }
        }


        public void addMoveBy(float duration, float animFactor, params Vector2[] moves)
        {
            foreach (Vector2 move in moves)
            {
                addKeyFrame(duration, animFactor);
                // If current frames are empty or have NO_MOVE, use the starting position.
                Vector2 lastPosition = getLastValidPosition();
                // For example, a start of (10, 20) and addMoveBy with (5, 0) twice stores (15, 20)
                // and then (20, 20). addKeyFrame runs first, but the new position is computed only
                // from the entries already in the list.
                mPositions.Add(lastPosition + move);
            }
        }
        public void addMoveByX(float duration, float animFactor, params float[] xMoves)
        {
            foreach (float xMove in xMoves)
            {
                addKeyFrame(duration, animFactor);
                Vector2 lastPosition = getLastValidPosition();
                // Adds the offset to the newest X set by any keyframe, or to the start X, and
                // marks Y as KEEP.
                mPositions.Add(new Vector2(lastPosition.X + xMove, KEEP));
            }
        }
        public void addMoveByY(float duration, float animFactor, params float[] yMoves)
        {
            foreach (float yMove in yMoves)
            {
                addKeyFrame(duration, animFactor);
                Vector2 lastPosition = getLastValidPosition();
                mPositions.Add(new Vector2(KEEP, lastPosition.Y + yMove));
            }
        }


        /// <summary>
        /// Each axis comes from the newest keyframe that sets it, or from the start position; KEEP
        /// axes and NO_MOVE frames are passed over.
        /// </summary>
        private Vector2 getLastValidPosition()
        {
            Vector2 lastPos = mStartPos;
            foreach (Vector2 pos in mPositions)
            {
                if (pos.X != KEEP)
                    lastPos.X = pos.X;
                if (pos.Y != KEEP)
                    lastPos.Y = pos.Y;
            }
            // For example, a start of (10, 20) with frames (KEEP, 50) and (30, KEEP) returns (30,
            // 50).
            return lastPos;
        }



    } // end class MoveAnimation2D
} // end namespace
