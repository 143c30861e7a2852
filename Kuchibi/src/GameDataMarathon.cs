/*
 * Keeps marathon-mode game state on top of GameDataBase: three "Kuchibi power" counters, skull
 * pacing by explosion count, and a golden-stone win flag. addScore and incrementExplosionCount
 * fill the counters. getKuchibiPower scales each counter against a level-dependent maximum,
 * isKuchibiPowerAvailable checks every counter the difficulty uses, and resetKuchibiPower clears
 * them. checkForWinningCondition sets the flag that checkForGameEnd reads first, ahead of the
 * skull limit from getTotalSkullCount. write and the reader constructor persist the counters and
 * skull mark after the base data, in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using Kuchibi.Stones;
using Kuchibi.Scene;
using GameLib;
using GameLib.IO;
using GameLib.UI;
using ExtraType = Kuchibi.Stones.Extra.ExtraType;

namespace Kuchibi
{
    public class GameDataMarathon : GameDataBase
    {
        /// <summary>
        /// The MyContextHelpPhase getter casts the inherited mContextHelpPhase number to this enum,
        /// so reordering these members changes which phase a stored value means.
        /// </summary>
        public enum ContextHelpPhase
        {
            SHOW_KUCHIBI_POWER_MESSAGE,
            WAIT_FOR_KUCHIBI_POWER,
            SHOW_GOLDEN_STONES_MESSAGE,
            WAIT_FOR_GOLDEN_STONES,
            SHOW_WIN_CONDITION_MESSAGE,
            COMPLETE
        }

        public ContextHelpPhase MyContextHelpPhase
        {
            get { return (ContextHelpPhase)mContextHelpPhase; }
        }

        private const int KUCHIBI_POWER_COUNT = 3;
        /// <summary>
        /// Index 0 gathers score, index 1 counts loops on medium or higher plus streaks on medium,
        /// and index 2 counts streaks on hard. See incrementExplosionCount.
        /// </summary>
        private long[] mKuchibiPower;

        /// <summary>
        /// Set by checkForWinningCondition and read by checkForGameEnd. It is not part of the data
        /// written by write.
        /// </summary>
        private bool mGameWon;

        /// <summary>
        /// Score thresholds, in ascending order, each paired with the multiplier extra it grants.
        /// The array is handed out as-is by getMultiplierExtras.
        /// </summary>
        private static readonly Pair<int, ExtraType>[] MULTIPLIER_EXTRAS = {
            new Pair<int, ExtraType>(125, ExtraType.MULTIPLIER_2),
            new Pair<int, ExtraType>(250, ExtraType.MULTIPLIER_3),
            new Pair<int, ExtraType>(500, ExtraType.MULTIPLIER_4), 
            new Pair<int, ExtraType>(1000, ExtraType.MULTIPLIER_5)
        };

        /// <summary>
        /// The actual gap between skulls is this value minus the capped level. For example, at
        /// capped level 5 a skull follows 16 explosions after the previous one.
        /// </summary>
        private const int EXPLOSIONS_FOR_NEXT_SKULL_UPPER_BOUNDS = 21;
        /// <summary>
        /// The mTotalExplosions value at the moment the last skull was queued, so the next
        /// threshold is measured from here.
        /// </summary>
        private int mLastSkullExplosionCount;

        public GameDataMarathon(Difficulty difficulty)
            : base(difficulty)
        {
            mKuchibiPower = new long[KUCHIBI_POWER_COUNT];
            mLastSkullExplosionCount = 0;
        }

        /// <summary>
        /// Reads fields in exactly the order write emits them: base data, then three longs, then
        /// the skull mark.
        /// </summary>
        public GameDataMarathon(TypedReader reader)
            : base(reader)
        {
            mKuchibiPower = new long[KUCHIBI_POWER_COUNT];
            for (int x = 0; x < KUCHIBI_POWER_COUNT; x++)
            {
                mKuchibiPower[x] = reader.readLong();
            }
            mLastSkullExplosionCount = reader.readInt();
        }

        public override void write(TypedWriter writer)
        {
            base.write(writer);
            for (int x = 0; x < KUCHIBI_POWER_COUNT; x++)
            {
                writer.write(mKuchibiPower[x]);
            }
            writer.write(mLastSkullExplosionCount);
        }

        public override void initBoardState(BasicStone[,] stones, List<ExtraQueueElem>[] extraQueue, KuchibiGame myGame)
        {
            // Base setup runs before golden stones are counted, so the count sees the initialised
            // board. The cast assumes the game's board is a BoardMarathon.
            base.initBoardState(stones, extraQueue, myGame);
            ((BoardMarathon)myGame.getBoard()).countGoldenStones();
        }

        public override int getScoreForNextJoker()
        {
            return 1000;
        }

        public override Pair<int, ExtraType>[] getMultiplierExtras()
        {
            return MULTIPLIER_EXTRAS;
        }

        public override void addScore(long score, ScoreManager scoreManager, GameHUD hud)
        {
            // Every point scored also feeds power counter 0 before the base class adds it to the
            // total.
            mKuchibiPower[0] += score;
            base.addScore(score, scoreManager, hud);
        }

        /// <summary>
        /// Doubles only the total score and refreshes the HUD. The power counters are left alone.
        /// </summary>
        public void doubleScore(GameHUD hud)
        {
            mTotalScore *= 2;
            hud.setScore(mTotalScore);
        }

        public override void incrementExplosionCount(BoardBase.IgnitionReason ignitionReason, BoardBase board)
        {
            base.incrementExplosionCount(ignitionReason, board);
            // Trace: mark 0 and capped level 3 give a threshold of 0 + 21 - 3 = 18. The skull is
            // queued at 18 total explosions, the mark becomes 18, and the next skull comes at 36.
            if (mTotalExplosions >= (mLastSkullExplosionCount + EXPLOSIONS_FOR_NEXT_SKULL_UPPER_BOUNDS - getCappedLevel(mDifficulty, mLevel)))
            {
                mLastSkullExplosionCount = mTotalExplosions;
                ((BoardMarathon)board).SkullManager.addSkullToExtraQueue(getTotalSkullCount());
            }
            // Loops count only on medium or harder and always go to counter 1. Streaks go to
            // counter 1 on medium and counter 2 on hard. On easy only score builds power.
            if (ignitionReason == BoardBase.IgnitionReason.LOOP && (int)mDifficulty >= (int)Difficulty.MEDIUM)
            {
                mKuchibiPower[1]++;
            }
            else if (ignitionReason == BoardBase.IgnitionReason.STREAK_HORIZONTAL || ignitionReason == BoardBase.IgnitionReason.STREAK_VERTICAL)
            {
                if (mDifficulty == Difficulty.MEDIUM)
                {
                    mKuchibiPower[1]++;
                }
                else if (mDifficulty == Difficulty.HARD)
                {
                    mKuchibiPower[2]++;
                }
            }
        }

        /// <summary>
        /// Returns the counter's fill as a fraction from 0 to 1, clamped at the maximum. An index
        /// outside 0 to 2 returns 0.
        /// </summary>
        public float getKuchibiPower(int index)
        {
            long powerMax;
            switch (index)
            {
                case 0:
                    // Example: capped level 2 and a difficulty cast value of 1 give 400 + 100 * 2
                    // * 2 = 800 points.
                    powerMax = 400 + 100 * getCappedLevel(mDifficulty, mLevel) * ((int)mDifficulty + 1);
                    break;
                case 1:
                case 2:
                    // Integer division, so capped level 5 gives 3 + 2 = 5 required explosions.
                    powerMax = 3 + getCappedLevel(mDifficulty, mLevel) / 2;
                    break;
                default:
                    return 0f;
            }

            return Math.Min(powerMax, mKuchibiPower[index]) / (float)powerMax;
        }

        /// <summary>
        /// The comparisons rely on the numeric order of Difficulty. Easy checks counter 0 only,
        /// medium adds counter 1, and hard needs all three full.
        /// </summary>
        public bool isKuchibiPowerAvailable()
        {
            if (getKuchibiPower(0) < 1.0f)
            {
                return false;
            }
            if ((int)mDifficulty >= (int)Difficulty.MEDIUM && getKuchibiPower(1) < 1.0f)
            {
                return false;
            }
            if ((int)mDifficulty >= (int)Difficulty.HARD && getKuchibiPower(2) < 1.0f)
            {
                return false;
            }
            return true;
        }

        public void resetKuchibiPower()
        {
            for (int x = 0; x < KUCHIBI_POWER_COUNT; x++)
            {
                mKuchibiPower[x] = 0;
            }
        }

        public override void checkForWinningCondition(BoardBase.IgnitionReason ignitionReason, BasicStone ignitionStone, params List<BasicStone>[] connectedStones)
        {
            // Only a golden ignition stone not ignited by a straight pair can win. Any connected
            // stone that is neither golden nor basic cancels the win. If the first test fails,
            // mGameWon keeps its earlier value.
            if (ignitionReason != BoardBase.IgnitionReason.STRAIGHT_PAIR && ignitionStone.IsGolden)
            {
                mGameWon = true;
                foreach (List<BasicStone> stoneList in connectedStones)
                {
                    foreach (BasicStone stone in stoneList)
                    {
                        if (!stone.IsGolden && !stone.IsBasic)
                        {
                            mGameWon = false;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A win takes priority over a full skull count when both hold at once.
        /// </summary>
        public BoardBase.BoardPhase checkForGameEnd(BasicStone[,] stones, SkullManager skullManager)
        {
            if (mGameWon)
            {
                return BoardBase.BoardPhase.GAME_WON;
            }
            // The game ends once the skulls on the board reach the difficulty's limit.
            if (skullManager.SkullsOnBoard >= getTotalSkullCount())
            {
                return BoardBase.BoardPhase.GAME_OVER;
            }
            return BoardBase.BoardPhase.PLAY;
        }

        /// <summary>
        /// Difficulties other than medium and hard fall through to the easy limit of 6.
        /// </summary>
        public int getTotalSkullCount()
        {
            switch (mDifficulty)
            {
                case Difficulty.MEDIUM:
                    return 5;
                case Difficulty.HARD:
                    return 4;
                case Difficulty.EASY:
                default:
                    return 6;
            }
        }
    }
}
