/*
 * Models a board stone whose fuse runs along one axis, with the orientation kept in mHorizontal
 * and shown by the fuse layer frame (0 horizontal, 1 vertical). The seed constructor makes a
 * horizontal stone when the seed is at most 0.5, so SEED_FOR_HORIZONTAL gives horizontal and
 * SEED_FOR_VERTICAL gives vertical. The direction methods answer path questions along that axis,
 * and addSparksAnimationPositions appends one spark waypoint per stone, returning the direction
 * that the next stone's call takes as lastExitDir. write appends the orientation after the base
 * data, and the replay constructor reads one bool for it.
 */
using Kuchibi.Scene;
using GameLib.Animation;
using GameLib.IO;
using GameLib.Scene;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Kuchibi.Stones
{
    /**
     * A stone with two fuses, which can form a straight (horizontal or vertical) line.
     */
    public class StraightStone : BasicStone
    {
        /** Seed to let the constructor create a horizontal stone */
        public const double SEED_FOR_HORIZONTAL = 0;

        /** Seed to let the constructor create a vertical stone */
        public const double SEED_FOR_VERTICAL = 1;

        /// <summary>
        /// Must stay in step with the fuse layer frame; the constructor and flip change both
        /// together.
        /// </summary>
        private bool mHorizontal;

        /**
         * @return whether the stone is horizontal; if false, it is vertical
         */
        public bool Horizontal
        {
            get { return mHorizontal; }
        }

        /**
         * @param horizontal false for a vertical stone
         */
        public StraightStone(bool horizontal, Point coords, int posInRefillQueue, float refillDelay,
             BasicStone[,] stones, KuchibiGame myGame)
            : base(StoneType.STRAIGHT, coords, posInRefillQueue, refillDelay, stones, myGame)
        {
            mHorizontal = horizontal;
            if (!mHorizontal)
            {
                // Frame 1 is the vertical fuse in the frame list built by addFuseLayer.
                mSprite.getLayer(FUSE_LAYER).CurrentFrame = 1;
            }
        }

        /**
         * @param randomSeed determines whether the stone is horizontal or vertical
         */
        public StraightStone(Point coords, double randomSeed, int posInRefillQueue, float refillDelay,
            BasicStone[,] stones, KuchibiGame myGame)
            : this(randomSeed <= 0.5, coords, posInRefillQueue, refillDelay, stones, myGame)
        {
        }

        /**
         * Constructor to read a stone from a replay file
         */
        public StraightStone(Point coords, TypedReader reader, BasicStone[,] stones, KuchibiGame myGame)
            : this(reader.readBool(), coords, -1, 0, stones, myGame)
        {
        }

        protected override void addFuseLayer()
        {
            Texture2D texture = mMyGame.Content.Load<Texture2D>("Images/stones");
            // The order of this array defines the frame indices used elsewhere: index 0 is the
            // 60x8 horizontal fuse and index 1 is the 8x60 vertical one.
            Rectangle[] stoneFuseFrames = {
                    new Rectangle(240, 660, 60, 8), // horzFuse
                    new Rectangle(300, 660, 8, 60)  // vertFuse
            };
            mSprite.addLayer(FUSE_LAYER, texture, stoneFuseFrames);
        }

        /**
         * Switch between horizontal and vertical.
         */
        public void flip()
        {
            mHorizontal = !mHorizontal;
            if (mHorizontal)
            {
                mSprite.getLayer(FUSE_LAYER).CurrentFrame = 0;
            }
            else
            {
                mSprite.getLayer(FUSE_LAYER).CurrentFrame = 1;
            }
        }

        /// <summary>
        /// Chooses which end a path starts from: reverse gives the right or bottom end, otherwise
        /// the left or top end.
        /// </summary>
        public override BoardBase.Dir getInitialExitDir(bool reverse)
        {
            if (reverse)
            {
                if (mHorizontal)
                {
                    return BoardBase.Dir.RIGHT;
                }
                else
                {
                    return BoardBase.Dir.BOTTOM;
                }
            }
            else
            {
                if (mHorizontal)
                {
                    return BoardBase.Dir.LEFT;
                }
                else
                {
                    return BoardBase.Dir.TOP;
                }
            }
        }

        /// <summary>
        /// A path moving along the fuse axis keeps its direction; a path arriving across the axis
        /// gets NONE. For example, a vertical stone given LEFT returns NONE.
        /// </summary>
        public override BoardBase.Dir getNextExitDir(BoardBase.Dir lastExitDir)
        {
            if (mHorizontal)
            {
                if (lastExitDir == BoardBase.Dir.RIGHT || lastExitDir == BoardBase.Dir.LEFT)
                {
                    return lastExitDir;
                }
            }
            else
            {
                if (lastExitDir == BoardBase.Dir.TOP || lastExitDir == BoardBase.Dir.BOTTOM)
                {
                    return lastExitDir;
                }
            }
            return BoardBase.Dir.NONE;
        }

        public override bool hasExitTo(BoardBase.Dir dir)
        {
            return (mHorizontal && (dir == BoardBase.Dir.LEFT || dir == BoardBase.Dir.RIGHT))
                || (!mHorizontal && (dir == BoardBase.Dir.TOP || dir == BoardBase.Dir.BOTTOM));
        }

        public override BoardBase.Dir addSparksAnimationPositions(MoveAnimation2D animation,
            BoardBase.Dir lastExitDir, bool reverse)
        {
            Vector2 spikePos = mSprite.Pos;
            // NONE marks the first stone of a chain, which takes the else branch and picks its end
            // from reverse.
            if (lastExitDir != BoardBase.Dir.NONE)
            {
                lastExitDir = getNextExitDir(lastExitDir);
                // The waypoint is offset 30 units toward the exit, half the 60-pixel fuse length.
                // If the incoming direction crosses the axis, getNextExitDir gives NONE, no case
                // matches, and the waypoint stays at the sprite position.
                switch (lastExitDir)
                {
                    case BoardBase.Dir.TOP:
                        spikePos.Y -= 30f;
                        break;
                    case BoardBase.Dir.RIGHT:
                        spikePos.X += 30f;
                        break;
                    case BoardBase.Dir.BOTTOM:
                        spikePos.Y += 30f;
                        break;
                    case BoardBase.Dir.LEFT:
                        spikePos.X -= 30f;
                        break;
                }
                animation.addPositions(0.1f, 1f, spikePos);
            }
            else
            {
                // Picks the same end as getInitialExitDir for the same reverse value, so the
                // animation and the path start agree.
                if (reverse)
                {
                    if (mHorizontal)
                    {
                        spikePos.X += 30f;
                        lastExitDir = BoardBase.Dir.RIGHT;
                    }
                    else
                    {
                        spikePos.Y += 30f;
                        lastExitDir = BoardBase.Dir.BOTTOM;
                    }
                }
                else
                {
                    if (mHorizontal)
                    {
                        spikePos.X -= 30f;
                        lastExitDir = BoardBase.Dir.LEFT;
                    }
                    else
                    {
                        spikePos.Y -= 30f;
                        lastExitDir = BoardBase.Dir.TOP;
                    }
                }
                // The starting stone passes 0.05 as the first argument, where a continuing stone
                // passes 0.1.
                animation.addPositions(0.05f, 1f, spikePos);
            }
            // The caller passes this value into the next stone's call. NONE is returned when the
            // incoming path crossed this stone's axis.
            return lastExitDir;
        }

        public override void write(TypedWriter writer)
        {
            base.write(writer);
            // Written after the base data; the replay constructor reads this bool as the
            // horizontal flag.
            writer.write(mHorizontal);
        }
    }
}
