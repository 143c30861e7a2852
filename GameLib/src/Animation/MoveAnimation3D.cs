using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace GameLib.Animation
{
    /// <summary>
    /// Moves a target through a list of positions, with one keyframe per position. A coordinate
    /// equal to KEEP is left at the target's current value.
    /// </summary>
    public class MoveAnimation3D : AnimationBase
    {
        //which coordinate not to move
        public const float KEEP = float.PositiveInfinity;
        /// <summary>
        /// A NO_MOVE position makes its keyframe a pause. The target is not touched, and the next
        /// frame starts from the last real end point.
        /// </summary>
        public static readonly Vector3 NO_MOVE = new Vector3(KEEP, KEEP, KEEP);

        protected MoveAnimationTarget3D mTarget;
        private List<Vector3> mPositions;
        private Vector3 mStartPos;
        private Vector3 mEndPos;

        /**
         * initialize before using methods.
         */
        public MoveAnimation3D()
            : base()
        {
            mPositions = new List<Vector3>();
        }

        /**
         * move from the target's current position to first position from given array<p>
         * can move to position multiple times, but position don't need to be maintained from one frame to the next.
         * @param animFactor - 0:  linear animation
                               1:  animation steps start slowly and then get faster
                              -1:  animation steps start very fast and then get slower
        */
        public void move(MoveAnimationTarget3D target, float duration, float animFactor, params Vector3[] positions)
        {
            init(target);
            // init clears the list first, so move() always replaces whatever was queued before.
            addPositions(duration, animFactor, positions);
            start();
        }

        /**
         * initialize.<p>
         * this is necessary to start a new animation.<p>
         * use this function if more than one function is to be called (f.e. setting a delay afterwards or adding more animation steps).
        */
        public void init(MoveAnimationTarget3D target)
        {
            mPositions.Clear();
            mTarget = target;
            // The start point is captured here, not in start(). If the target moves between init
            // and start, the first frame still begins at this point.
            mStartPos = target.Pos;
            resetKeyFrames();
        }

        public override void start()
        {
            // start needs at least one position added since init; otherwise the index below is out
            // of range.
            base.start();
            //mCurrentFrame == 0
            mEndPos = mPositions[mCurrentFrame];
        }

        protected override void nextFrame()
        {
            base.nextFrame();
            if (mEndPos != NO_MOVE)
            {
                // KEEP coordinates take the target's current value as the next start.
                Vector3 curPos = mTarget.Pos;
                mStartPos = new Vector3(float.IsPositiveInfinity(mEndPos.X) ? curPos.X : mEndPos.X,
                    float.IsPositiveInfinity(mEndPos.Y) ? curPos.Y : mEndPos.Y,
                    float.IsPositiveInfinity(mEndPos.Z) ? curPos.Z : mEndPos.Z);
            }
            // Past the last frame, mEndPos stays on the final position.
            if (mCurrentFrame < mPositions.Count)
            {
                mEndPos = mPositions[mCurrentFrame];
            }
        }

        protected override void updateAnimation(float totalProgress, float frameProgress)
        {
            if (mEndPos != NO_MOVE)
            {
                // A KEEP coordinate copies the target's current value on each update, so another
                // animation can drive that axis meanwhile.
                Vector3 tmpPos = mTarget.Pos;
                float posX;
                if (float.IsPositiveInfinity(mEndPos.X))
                {
                    posX = tmpPos.X;
                }
                else
                {
                    // Example: start X 0, end X 10 and frameProgress 0.3 give X 3.
                    posX = mStartPos.X + (mEndPos.X - mStartPos.X) * frameProgress;
                }
                float posY;
                if (float.IsPositiveInfinity(mEndPos.Y))
                {
                    posY = tmpPos.Y;
                }
                else
                {
                    posY = mStartPos.Y + (mEndPos.Y - mStartPos.Y) * frameProgress;
                }
                float posZ;
                if (float.IsPositiveInfinity(mEndPos.Z))
                {
                    posZ = tmpPos.Z;
                }
                else
                {
                    posZ = mStartPos.Z + (mEndPos.Z - mStartPos.Z) * frameProgress;
                }
                mTarget.setPos(posX, posY, posZ);
            }
        }

        /**
         * add a arbitrary position as move, but position does not need to be maintained from one frame to the next.
         * @param animFactor - 0:  linear animation
                               1:  animation steps start slowly and then get faster
                              -1:  animation steps start very fast and then get slower
        */
        public void addPositions(float duration, float animFactor, params Vector3[] positions)
        {
            // Every position is its own keyframe with the same duration and animFactor, so three
            // positions make three frames.
            foreach (Vector3 position in positions)
            {
                addKeyFrame(duration, animFactor);
                mPositions.Add(position);
            }
        }

        /**
         * add a arbitrary position as move, but coordinates that are not modified do not need to maintained from one frame to the next.
         * @param animFactor - 0:  linear animation
                               1:  animation steps start slowly and then get faster
                              -1:  animation steps start very fast and then get slower
        */
        public void addPositionsX(float duration, float animFactor, params float[] xPositions)
        {
            foreach (float x in xPositions)
            {
                addKeyFrame(duration, animFactor);
                mPositions.Add(new Vector3(x, KEEP, KEEP));
            }
        }

        /**
         * add a arbitrary position as move, but coordinates that are not modified do not need to maintained from one frame to the next.
         * @param animFactor - 0:  linear animation
                               1:  animation steps start slowly and then get faster
                              -1:  animation steps start very fast and then get slower
        */
        public void addPositionsY(float duration, float animFactor, params float[] yPositions)
        {
            foreach (float y in yPositions)
            {
                addKeyFrame(duration, animFactor);
                mPositions.Add(new Vector3(KEEP, y, KEEP));
            }
        }

        /**
         * add a arbitrary position as move, but coordinates that are not modified do not need to maintained from one frame to the next.
         * @param animFactor - 0:  linear animation
                               1:  animation steps start slowly and then get faster
                              -1:  animation steps start very fast and then get slower
        */
        public void addPositionsZ(float duration, float animFactor, params float[] zPositions)
        {
            foreach (float z in zPositions)
            {
                addKeyFrame(duration, animFactor);
                mPositions.Add(new Vector3(KEEP, KEEP, z));
            }
        }

        /**
         * move from last position by a specifik offset, but move can be repeated for different offsets<p>
         * @param animFactor - 0:  linear animation
                               1:  animation steps start slowly and then get faster
                              -1:  animation steps start very fast and then get slower
        */
        public void addMoveBy(float duration, float animFactor, params Vector3[] moves)
        {
            Vector3 lastPos;
            foreach (Vector3 offset in moves)
            {
                addKeyFrame(duration, animFactor);
                // Offsets add up. From start (0,0,0), moves (1,0,0) and (1,0,0) give (1,0,0) and
                // then (2,0,0).
                lastPos = getLastValidPosition();
                mPositions.Add(lastPos + offset);
            }
        }

        /**
         * move from last position by a specifik offset on x-axis, but move can be repeated for different offsets<p>
         * @param animFactor - 0:  linear animation
                               1:  animation steps start slowly and then get faster
                              -1:  animation steps start very fast and then get slower
        */
        public void addMoveByX(float duration, float animFactor, params float[] xMoves)
        {
            Vector3 lastPos;
            foreach (float x in xMoves)
            {
                addKeyFrame(duration, animFactor);
                lastPos = getLastValidPosition();
                mPositions.Add(new Vector3(lastPos.X + x, KEEP, KEEP));
            }
        }

        /**
         * move from last position by a specifik offset on y-axis, but move can be repeated for different offsets<p>
         * @param animFactor - 0:  linear animation
                               1:  animation steps start slowly and then get faster
                              -1:  animation steps start very fast and then get slower
        */
        public void addMoveByY(float duration, float animFactor, params float[] yMoves)
        {
            Vector3 lastPos;
            foreach (float y in yMoves)
            {
                addKeyFrame(duration, animFactor);
                lastPos = getLastValidPosition();
                mPositions.Add(new Vector3(KEEP, lastPos.Y + y, KEEP));
            }
        }

        /**
         * move from last position by a specifik offset on z-axis, but move can be repeated for different offsets<p>
         * @param animFactor - 0:  linear animation
                               1:  animation steps start slowly and then get faster
                              -1:  animation steps start very fast and then get slower
        */
        public void addMoveByZ(float duration, float animFactor, params float[] zMoves)
        {
            Vector3 lastPos;
            foreach (float z in zMoves)
            {
                addKeyFrame(duration, animFactor);
                lastPos = getLastValidPosition();
                mPositions.Add(new Vector3(KEEP, KEEP, lastPos.Z + z));
            }
        }

        /// <summary>
        /// Each coordinate is taken from the newest entry that sets it, or from the start position
        /// from init if none does; KEEP coordinates and NO_MOVE entries are passed over.
        /// </summary>
        private Vector3 getLastValidPosition()
        {
            Vector3 lastPos = mStartPos;
            foreach (Vector3 pos in mPositions)
            {
                if (!float.IsPositiveInfinity(pos.X))
                {
                    lastPos.X = pos.X;
                }
                if (!float.IsPositiveInfinity(pos.Y))
                {
                    lastPos.Y = pos.Y;
                }
                if (!float.IsPositiveInfinity(pos.Z))
                {
                    lastPos.Z = pos.Z;
                }
            }
            return lastPos;
        }
    }
}
