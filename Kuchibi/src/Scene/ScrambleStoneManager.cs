/*
 * Drives the next stone in the scramble board: it picks the stone's column, shows it waiting above
 * the board, counts down a drop timer, and then animates the fall until the stone lands in the
 * shared grid. Update works as a two-phase loop: WAIT_FOR_DROP spends the timer, and DROP hands
 * each frame to the nested DropAnimation. When the stone lands, setStoneIntoBoard writes it into
 * the grid, adjusts the drop speed and the second-wind state, and creates the following stone.
 * Column choices and drop markers go to a replay writer, or come from a replay reader in replay
 * mode. read and write save and restore this state in the same field order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Kuchibi.Stones;
using GameLib.Animation;
using GameLib.GamePad;
using GameLib.IO;
using GameLib.Scene;

namespace Kuchibi.Scene
{
    public class ScrambleStoneManager : DrawableKuchibiGameComponent
    {
        /// <summary>
        /// WAIT_FOR_DROP means the stone hovers while mTimeUntilDrop runs down. DROP means
        /// mDropAnimation owns the sprite until the stone lands or the game ends.
        /// </summary>
        private enum Phase
        {
            WAIT_FOR_DROP,
            DROP
        }

        /// <summary>
        /// Screen Y at which the waiting stone's sprite sits above the board.
        /// </summary>
        private const int WAIT_POS_Y = 39;
        /// <summary>
        /// Sprite Y that a falling stone must reach before an occupied row 0 in its column counts
        /// as game over.
        /// </summary>
        private const int GAME_OVER_POS_Y = 56;
        // Difficulty: Easy
        private const float INITIAL_TIME_UNTIL_DROP_EASY = 1.7f;
        // Difficulty: Medium
        private const float INITIAL_TIME_UNTIL_DROP_MEDIUM = 1.6f;
        // Difficulty: Hard
        private const float INITIAL_TIME_UNTIL_DROP_HARD = 1.5f;

        /// <summary>
        /// Seconds taken off the drop delay per speed step, before the difficulty multiplier is
        /// applied.
        /// </summary>
        private const float TIME_UNTIL_DROP_CHANGE_VALUE = 0.1f;

        /// <summary>
        /// Floor for the drop delay, so repeated speed-ups never make it negative.
        /// </summary>
        private const float MINIMUM_TIME_UNTIL_DROP = 0f;

        private const string SHADOW_LAYER = "shadow";
        private const string STONE_LAYER = "stone";
        private const string FUSE_LAYER = "fuse";
        private const string EXTRA_LAYER = "extra";

        /// <summary>
        /// Moves the next-stone sprite down toward row 8. It lands the stone in the first row whose
        /// cell below is taken, and it may also detect game over.
        /// </summary>
        private class DropAnimation : MoveAnimation2D
        {
            private ScrambleStoneManager mManager;
            /// <summary>
            /// Target position of the candidate row mNextPossibleY. Once the sprite passes it, the
            /// cell below is checked.
            /// </summary>
            private Vector2 mNextPossibleEndPos;
            private int mCurrentX;
            private int mNextPossibleY;

            public DropAnimation(ScrambleStoneManager manager)
            {
                mManager = manager;
            }

            /// <summary>
            /// Must be called before the move is added and started. It reads the column from
            /// mManager.mNextStone, so a next stone must exist, and it resets the candidate row to
            /// 0.
            /// </summary>
            public override void init(MoveAnimationTarget2D target)
            {
                base.init(target);
                mCurrentX = mManager.mNextStone.Coords.X;
                mNextPossibleY = 0;
                mNextPossibleEndPos = BasicStone.getStoneSpritePos(mCurrentX, mNextPossibleY);
            }

            /// <summary>
            /// Runs each frame after the base class moves the sprite, and decides from the sprite's
            /// Y whether the stone lands, falls on or ends the game.
            /// </summary>
            protected override void updateAnimation(float totalProgress, float frameProgress)
            {
                base.updateAnimation(totalProgress, frameProgress);
                // Row 8 is the bottom, so the stone lands only when the whole move is done. The
                // null check stops a second landing on later frames.
                if (mNextPossibleY == 8)
                {
                    if (totalProgress == 1f && mManager.mNextStone != null)
                    {
                        setStoneIntoBoard();
                    }
                }
                else if (mTarget.Pos.Y > mNextPossibleEndPos.Y)
                {
                    // The cell below is taken, so the stone stays in the current candidate row.
                    if (mManager.mStones[mCurrentX, mNextPossibleY + 1] != null)
                    {
                        setStoneIntoBoard();
                    }
                    else
                    {
                        mNextPossibleY++;
                        // The cell below is free, so the target moves one row down; 61 is the
                        // pixel step between rows here.
                        mNextPossibleEndPos.Y += 61f;
                    }
                }
                else if (mNextPossibleY == 0 && mTarget.Pos.Y >= GAME_OVER_POS_Y &&
                         mManager.mStones[mCurrentX, mNextPossibleY] != null)
                {
                    // stone could not be moved into board
                    mManager.gameOver();
                }
            }

            /// <summary>
            /// Commits the landed stone and prepares the next turn. The order matters: the stone is
            /// placed and mNextStone cleared before createNextStone replaces it, and the replay
            /// marker is written before the next column is written.
            /// </summary>
            private void setStoneIntoBoard()
            {
                mManager.mStones[mCurrentX, mNextPossibleY] = mManager.mNextStone;
                mManager.mNextStone.Coords = new Point(mCurrentX, mNextPossibleY);
                mManager.mNextStone.Sprite.Pos = BasicStone.getStoneSpritePos(mCurrentX, mNextPossibleY);
                // Gives the landed stone's layer the frames for its current level from the shared
                // stones texture.
                mManager.mNextStone.Sprite.getLayer(STONE_LAYER)
                        .setNewFrames(5, mManager.mStonesTexture, mManager.mNextStone.getSpriteFramesForLevel());
                mManager.mNextStone = null;
                stop();
                mManager.mSoundBank.PlayCue("Stone Fall");
                // write marker
                if (!mManager.mReplayMode)
                {
                    // In recording mode the replay stream gets this drop marker, and
                    // createNextStone then writes the next column after it.
                    mManager.mReplayDataWriter.write(BoardBase.REPLAY_DROP_SCRAMBLE_STONE_MARKER);
                }
                // prepare next
                GameDataScramble gameData =
                    (GameDataScramble) mManager.mMyGame.SaveGame.getGameData();
                // Becomes true as soon as any of the 9 columns has a stone at row index 1.
                bool firstRowEmpty = false;
                for (int i = 0; i < 9; i++)
                {
                    if (mManager.mStones[i, 1] != null)
                    {
                        firstRowEmpty = true;
                        break;
                    }
                }
                // During second wind the delay drops two steps per stone until it falls below the
                // level's normal delay. After that, second wind stays on only while the row-1
                // check above still finds a stone.
                if (mManager.mSecondWind)
                {
                    // decrease by two unless stone is at lowest speed
                    float speedIncreaseMultiplier = 1f + (int) mManager.mDifficulty * 0.25f;
                    // Level speed plus 0.01. For example, with an initial delay of 1.6, multiplier
                    // 1.25 and level 3: 1.6 − 2×0.1×1.25 = 1.35, and +0.01 gives 1.36.
                    float lowestSpeed = Math.Max(MINIMUM_TIME_UNTIL_DROP,
                                                 mManager.getInitialTimeUntilDrop() -
                                                 (gameData.getActualLevel() - 1) * TIME_UNTIL_DROP_CHANGE_VALUE * speedIncreaseMultiplier) +
                                        0.01f;
                    if (mManager.mCurrentTimeUntilDrop < lowestSpeed)
                    {
                        mManager.mSecondWind = firstRowEmpty;
                    }
                    else
                    {
                        mManager.decreaseCurrentTimeUntilDrop();
                        mManager.decreaseCurrentTimeUntilDrop();
                    }
                }
                else
                {
                    // When row 1 gets a stone outside second wind, the delay resets to the slow
                    // initial value and the speed-up starts again.
                    if (firstRowEmpty)
                    {
                        mManager.mSecondWind = true;
                        mManager.mCurrentTimeUntilDrop = mManager.getInitialTimeUntilDrop();
                    }
                }
                mManager.mPhase = Phase.WAIT_FOR_DROP;
                // Restarts the countdown with the delay chosen above.
                mManager.mTimeUntilDrop = mManager.mCurrentTimeUntilDrop;
                // Makes the following stone. In replay mode this reads its column from the replay
                // reader before the board continues the replay.
                mManager.createNextStone();
                if (mManager.mReplayMode)
                {
                    mManager.mBoard.continueReplayAfterStoneDrop();
                }
                // Only corner stones trigger the board's loop check.
                if (mManager.mStones[mCurrentX, mNextPossibleY] is CornerStone)
                {
                    mManager.mBoard.checkForLoop();
                }
                gameData.incrementDroppedStonesCount();
                // Counting the drop can move the game to the next level, which also calls back
                // into advanceToNextLevel here.
                if (gameData.checkForNextLevel())
                {
                    mManager.mBoard.advanceToNextLevel(gameData);
                }
                mManager.mBoard.MyHUD.showStatus();
                RumbleManager.rumble(mManager.mMyGame.PlayerIndex, 0.3f, 1.0f, TIME_UNTIL_DROP_CHANGE_VALUE);
            }
        }

        /// <summary>
        /// The stone waiting above the board. It is null only between landing and createNextStone.
        /// </summary>
        private BasicStone mNextStone;
        private MultiSprite mNextStoneSprite;
        /// <summary>
        /// Seconds left before the waiting stone drops. It counts down only outside replay mode.
        /// </summary>
        private float mTimeUntilDrop;
        /// <summary>
        /// Delay assigned to each new stone. Level changes and second wind change it.
        /// </summary>
        private float mCurrentTimeUntilDrop;
        private DropAnimation mDropAnimation;
        private Phase mPhase;
        // board stuff
        private BoardScramble mBoard;
        /// <summary>
        /// Grid shared with the board, indexed [column, row] with rows 0 to 8 from top to bottom. A
        /// landing stone is stored here directly.
        /// </summary>
        private BasicStone[,] mStones;
        private SoundBank mSoundBank;
        // difficulty settings
        private GameDataBase.Difficulty mDifficulty;
        // second wind
        private bool mSecondWind;
        // cached x position list for easy difficulty
        private int[] mNextStoneXPosForEasyDifficulty;
        // cached x position list for medium difficulty
        private List<int> mNextStoneXPosForMediumDifficulty;
        // cached texture for stones
        private Texture2D mStonesTexture;
        // replay stuff
        private bool mReplayMode;
        private TypedReader mReplayDataReader;
        private TypedMemoryWriter mReplayDataWriter;

        /// <summary>
        /// Loads textures and builds the four-layer next-stone sprite. The component starts hidden
        /// and disabled, and read must run before a stone exists.
        /// </summary>
        public ScrambleStoneManager(BoardScramble board, BasicStone[,] stones, KuchibiGame myGame)
            : base(myGame)
        {
            mBoard = board;
            mStones = stones;
            mSoundBank = myGame.SoundBank;
            mStonesTexture = myGame.Content.Load<Texture2D>(@"Images/stones");
            // the next stone is displayed by a single sprite with 4 layers
            mNextStoneSprite = new MultiSprite();
            // Layer order sets drawing order: shadow, stone, fuse, then an extra icon that stays
            // hidden until a stone carries one.
            mNextStoneSprite.addLayer(SHADOW_LAYER, myGame.Content.Load<Texture2D>(@"Images/hudStrips"),
                                      JokerSelector.SHADOW_RECTANGLE);
            mNextStoneSprite.addLayer(STONE_LAYER, mStonesTexture, JokerSelector.STONE_RECTANGLES);
            mNextStoneSprite.addLayer(FUSE_LAYER, mStonesTexture, JokerSelector.FUSE_RECTANGLES);
            mNextStoneSprite.addLayer(EXTRA_LAYER, myGame.Content.Load<Texture2D>(@"Images/extras"),
                                      BasicStone.EXTRA_RECTANGLES);
            mNextStoneSprite.getLayer(EXTRA_LAYER).Visible = false;
            // create drop animation
            mDropAnimation = new DropAnimation(this);
            // init
            mNextStoneXPosForEasyDifficulty = new int[9];
            mNextStoneXPosForMediumDifficulty = new List<int>();
            // add to game
            UpdateOrder = 1020;
            // Updates and draws at 1020 relative to the other components.
            DrawOrder = 1020;
            Visible = false;
            Enabled = false;
        }

        /// <summary>
        /// Sets recording mode: picked columns and drop markers are written to this writer.
        /// </summary>
        public void setReplayWriter(TypedMemoryWriter writer)
        {
            mReplayDataWriter = writer;
            mReplayMode = false;
        }

        /// <summary>
        /// Sets replay mode: columns come from this reader and the drop timer no longer counts
        /// down.
        /// </summary>
        public void setReplayReader(TypedReader reader)
        {
            mReplayDataReader = reader;
            mReplayMode = true;
        }

        /// <summary>
        /// Does nothing while paused. Otherwise it counts down or advances the fall, depending on
        /// mPhase.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (mMyGame.isPaused())
            {
                return;
            }
            if (mPhase == Phase.WAIT_FOR_DROP)
            {
                // In replay mode the timer is frozen, so a drop starts only when mTimeUntilDrop is
                // set to 0, for example by dropStoneNow.
                if (!mReplayMode)
                {
                    mTimeUntilDrop -= (float) gameTime.ElapsedGameTime.TotalSeconds;
                }
                if (mTimeUntilDrop <= 0f)
                {
                    mPhase = Phase.DROP;
                    // The fall always aims at row 8's sprite Y. DropAnimation stops it earlier
                    // when a lower cell is taken.
                    float gameOverPosY = BasicStone.getStoneSpritePos(0, 8).Y;
                    mDropAnimation.init(mNextStoneSprite);
                    // The duration comes from the fall distance, and the move covers the full
                    // distance to row 8 in one step.
                    mDropAnimation.addMoveByY(BasicStone.getDropAnimationDuration(mNextStoneSprite.Pos.Y, gameOverPosY),
                        3f, gameOverPosY - mNextStoneSprite.Pos.Y);
                    mDropAnimation.start();
                }
            }
            else
            {
                // The animation's callbacks handle landing, the next stone and game over.
                mDropAnimation.update((float) gameTime.ElapsedGameTime.TotalSeconds);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            mNextStoneSprite.draw(mSpriteBatch);
            mSpriteBatch.End();
        }

        /// <summary>
        /// Has no effect during a fall. In the waiting phase, Update starts the drop on its next
        /// call.
        /// </summary>
        public void dropStoneNow()
        {
            // let the drop timer run out
            if (mPhase == Phase.WAIT_FOR_DROP)
            {
                mTimeUntilDrop = 0;
            }
        }

        /// <summary>
        /// Refreshes the waiting stone's level frame (level 1 to 9 maps to frame 0 to 8). Second
        /// wind skips the speed step because setStoneIntoBoard controls speed then.
        /// </summary>
        public void advanceToNextLevel()
        {
            // adjust graphics
            mNextStoneSprite.getLayer(STONE_LAYER).CurrentFrame = mMyGame.SaveGame.getGameData().getLevelInRange1To9() -
                                                                  1;
            // increase speed
            if (!mSecondWind)
            {
                decreaseCurrentTimeUntilDrop();
            }
        }

        /// <summary>
        /// Takes one step of 0.1 × (1 + 0.25 × difficulty value) off the delay, never going below
        /// 0. For example, 1.7 − 0.1 = 1.6 with a multiplier of 1.
        /// </summary>
        private void decreaseCurrentTimeUntilDrop()
        {
            // adjust time until drop
            float speedIncreaseMultiplier = 1f + (int) mDifficulty * 0.25f;
            mCurrentTimeUntilDrop = Math.Max(MINIMUM_TIME_UNTIL_DROP,
                                             mCurrentTimeUntilDrop -
                                             TIME_UNTIL_DROP_CHANGE_VALUE * speedIncreaseMultiplier);
        }

        /// <summary>
        /// Chooses the column of the next stone, creates the stone through the board and places its
        /// sprite. In recording mode mReplayDataWriter must already be set, because the chosen
        /// column is written to it.
        /// </summary>
        private void createNextStone()
        {
            // get position
            int nextStonePos = 0;
            // Replays read the column in the same order it was recorded.
            if (mReplayMode)
            {
                nextStonePos = mReplayDataReader.readInt();
            }
            else
            {
                switch (mDifficulty)
                {
                    // Easy favours emptier columns: each column weighs 1 << (2 × free cells),
                    // which is 4 to the power of its free cells. A full column weighs 1 and an
                    // empty one 262144. The running sums stored in the array form a cumulative
                    // table.
                    case GameDataBase.Difficulty.EASY:
                        int posInCalc = 0;
                        nextStonePos = 0;
                        // weight each column by 4 to the power of its free cells
                        for (; nextStonePos < 9; nextStonePos++)
                        {
                            int numberOfFreeRows = 0;
                            for (int y = 0; y < 9; y++)
                            {
                                if (mStones[nextStonePos, y] == null)
                                {
                                    numberOfFreeRows++;
                                }
                            }
                            posInCalc += 1 << (numberOfFreeRows * 2);
                            mNextStoneXPosForEasyDifficulty[nextStonePos] = posInCalc;
                        }
                        // The pick is the first column whose running sum is greater than the
                        // random value. The search stops at index 8, so column 8 is the fallback.
                        int randomValue = KuchibiGame.sRandom.Next(posInCalc);
                        // find the column of the random value
                        for (nextStonePos = 0; nextStonePos < 8; nextStonePos++)
                        {
                            if (randomValue < mNextStoneXPosForEasyDifficulty[nextStonePos])
                            {
                                break;
                            }
                        }
                        break;
                    // Medium draws from a bag of 27 entries, three per column, without putting
                    // them back. Each column therefore comes up exactly three times before the bag
                    // is refilled. The bag is saved so a resumed game continues the same bag.
                    case GameDataBase.Difficulty.MEDIUM:
                        // get the next stone position according to 1 of 3 stones
                        if (mNextStoneXPosForMediumDifficulty.Count == 0)
                        {
                            // fill list with all 27 possibilities
                            for (int i = 0; i < 9; i++)
                            {
                                mNextStoneXPosForMediumDifficulty.Add(i);
                                mNextStoneXPosForMediumDifficulty.Add(i);
                                mNextStoneXPosForMediumDifficulty.Add(i);
                            }
                        }
                        int randomIndex = KuchibiGame.sRandom.Next(mNextStoneXPosForMediumDifficulty.Count);
                        nextStonePos = mNextStoneXPosForMediumDifficulty[randomIndex];
                        mNextStoneXPosForMediumDifficulty.RemoveAt(randomIndex);
                        break;
                    // Hard picks a uniform column with no weighting.
                    case GameDataBase.Difficulty.HARD:
                        // get just any random column
                        nextStonePos = KuchibiGame.sRandom.Next(9);
                        break;
                }
                // write replay data
                mReplayDataWriter.write(nextStonePos);
            }
            // create stone
            mNextStone = mBoard.createNextStone(nextStonePos);
            // init sprite position and animation
            initSpriteAndAnimationForNextStone();
        }

        /// <summary>
        /// Places the sprite above the stone's column at WAIT_POS_Y and sets each layer's frame and
        /// visibility from the stone's kind, level and extra.
        /// </summary>
        private void initSpriteAndAnimationForNextStone()
        {
            // init sprite at top line above board
            Vector2 nextStonePos = BasicStone.getExtraQueueElemSpritePos(mNextStone.Coords.X);
            nextStonePos.Y = WAIT_POS_Y;
            mNextStoneSprite.Pos = nextStonePos;
            mNextStoneSprite.getLayer(SHADOW_LAYER).Visible = true;
            mNextStoneSprite.getLayer(STONE_LAYER).CurrentFrame =
                mMyGame.SaveGame.getGameData().getLevelInRange1To9() - 1;
            MultiSprite.Layer fuseLayer = mNextStoneSprite.getLayer(FUSE_LAYER);
            // Fuse frame per shape: horizontal straight 0, vertical straight 3, corners 1, 2, 4
            // and 5. Any other stone hides the fuse layer.
            if (mNextStone is StraightStone)
            {
                fuseLayer.Visible = true;
                if (((StraightStone) mNextStone).Horizontal)
                {
                    fuseLayer.CurrentFrame = 0;
                }
                else
                {
                    fuseLayer.CurrentFrame = 3;
                }
            }
            else if (mNextStone is CornerStone)
            {
                fuseLayer.Visible = true;
                switch (((CornerStone) mNextStone).CornerType)
                {
                    case CornerStone.Corner.BOTTOM_LEFT:
                        fuseLayer.CurrentFrame = 1;
                        break;
                    case CornerStone.Corner.TOP_LEFT:
                        fuseLayer.CurrentFrame = 2;
                        break;
                    case CornerStone.Corner.TOP_RIGHT:
                        fuseLayer.CurrentFrame = 4;
                        break;
                    case CornerStone.Corner.BOTTOM_RIGHT:
                        fuseLayer.CurrentFrame = 5;
                        break;
                }
            }
            else
            {
                fuseLayer.Visible = false;
            }
            // The extra layer is shown only when the stone carries an extra, with the frame for
            // that extra's type.
            Extra extra = mNextStone.Extra;
            if (extra == null)
            {
                mNextStoneSprite.getLayer(EXTRA_LAYER).Visible = false;
            }
            else
            {
                MultiSprite.Layer extraLayer = mNextStoneSprite.getLayer(EXTRA_LAYER);
                extraLayer.CurrentFrame = Extra.getSpriteSheetIndexForExtra(extra.Type);
                extraLayer.Visible = true;
            }
        }

        /// <summary>
        /// Passes the stone's current position to the board, then stops updating and drawing this
        /// component.
        /// </summary>
        private void gameOver()
        {
            mBoard.gameOver(mNextStoneSprite.Pos);
            Enabled = false;
            Visible = false;
        }

        // Read and Write

        public void read(TypedReader reader, GameDataBase.Difficulty difficulty)
        {
            // A null reader starts a new game: the initial delay, second wind off, an empty medium
            // bag and a new stone. Otherwise fields are read in the same order write stores them,
            // so the difficulty passed in must match the one saved, because only medium saves the
            // bag.
            mPhase = Phase.WAIT_FOR_DROP;
            mDifficulty = difficulty;
            if (reader == null)
            {
                mCurrentTimeUntilDrop = getInitialTimeUntilDrop();
                mSecondWind = false;
                mTimeUntilDrop = mCurrentTimeUntilDrop;
                mNextStoneXPosForMediumDifficulty.Clear();
                createNextStone();
            }
            else
            {
                mCurrentTimeUntilDrop = reader.readFloat();
                mTimeUntilDrop = reader.readFloat();
                int nextStonePos = reader.readInt();
                // A restored stone is placed in row 0 of its saved column.
                mNextStone = BasicStone.readStone(new Point(nextStonePos, 0), reader, mStones, mMyGame);
                initSpriteAndAnimationForNextStone();
                if (mDifficulty == GameDataBase.Difficulty.MEDIUM)
                {
                    mNextStoneXPosForMediumDifficulty = reader.readListOfInt();
                }
                else
                {
                    mNextStoneXPosForMediumDifficulty.Clear();
                }
                // Streams with version 0 have no second-wind flag, so second wind defaults to off.
                if (reader.Version > 0)
                {
                    mSecondWind = reader.readBool();
                }
                else
                {
                    mSecondWind = false;
                }
            }
        }

        /// <summary>
        /// Needs an existing mNextStone. The bag is written only for medium, matching read.
        /// </summary>
        public void write(TypedWriter writer)
        {
            writer.write(mCurrentTimeUntilDrop);
            writer.write(mTimeUntilDrop);
            writer.write(mNextStone.Coords.X);
            mNextStone.write(writer);
            if (mDifficulty == GameDataBase.Difficulty.MEDIUM)
            {
                writer.write(mNextStoneXPosForMediumDifficulty);
            }
            writer.write(mSecondWind);
        }

        /// <summary>
        /// Returns the starting delay for the current difficulty: 1.7, 1.6 or 1.5 seconds. Any
        /// unlisted difficulty gets the easy value.
        /// </summary>
        private float getInitialTimeUntilDrop()
        {
            switch (mDifficulty)
            {
                case GameDataBase.Difficulty.EASY:
                    return INITIAL_TIME_UNTIL_DROP_EASY;
                case GameDataBase.Difficulty.MEDIUM:
                    return INITIAL_TIME_UNTIL_DROP_MEDIUM;
                case GameDataBase.Difficulty.HARD:
                    return INITIAL_TIME_UNTIL_DROP_HARD;
                default:
                    return INITIAL_TIME_UNTIL_DROP_EASY;
            }
        }
    }
}
