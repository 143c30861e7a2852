/*
 * Keeps a record value and the best earned medal for each MedalType, awards bronze, silver and
 * gold by comparing values with a fixed threshold table, and reports new medals through a
 * MedalNotifier. The first SPECIAL_TYPE_COUNT types are per-turn records: their values are
 * gathered in a buffer during a turn and compared with the record in completeTurn, which also
 * keeps the turn's replay bytes. The remaining types are running totals that registerTotalValue
 * adds and checks at once. Nothing is recorded until init supplies a notifier outside replay mode;
 * in replay mode init clears it, which makes every recording method a no-op.
 */
namespace Kuchibi
{
    using GameLib.IO;
    using Kuchibi.Scene;
    using System;
    using System.Collections;

    /// <summary>
    /// Stores medal infos and observes medal criteria.
    /// </summary>
    public class MedalData
    {
        #region Fields and properties

        /// <summary>
        /// Both counts rely on the enum order: TOTAL_MULTIPLIERS is the last member, giving 28, and
        /// HIGHEST_ACCUMULATED_MULTIPLIER ends the per-turn group, giving 14.
        /// </summary>
        public const int TYPE_COUNT = (int)MedalType.TOTAL_MULTIPLIERS + 1;
        public const int SPECIAL_TYPE_COUNT = (int)MedalType.HIGHEST_ACCUMULATED_MULTIPLIER + 1;

        private MedalNotifier mNotifier;
        private MedalInfo[] mMedalInfos;
        /// <summary>
        /// Holds one slot per per-turn type only, so registerAccumulatedValue and
        /// registerMaximumValue accept only types below SPECIAL_TYPE_COUNT; init zeroes it, and so
        /// does each completeTurn.
        /// </summary>
        private long[] mValueBuffer;
        /// <summary>
        /// Serialized turn data captured when a per-turn record reached a medal level, one entry
        /// per per-turn type; entries set in the same turn refer to the same array.
        /// </summary>
        private byte[][] mReplayData;

        /// <summary>
        /// Rows follow MedalType order and columns are bronze, silver, gold, so a row is found by
        /// (int)type and a column by (int)medal - 1.
        /// </summary>
        private static readonly long[][] MEDAL_THRESHOLDS = new long[][] {
            #region Medal thresholds

           // BRONZE                 SILVER                   GOLD
            //------------------------------------------------------------------------
            new long[] { (long)999,   (long)6999,              (long)19999               }, // HIGHEST_SCORE_PER_TURN
            new long[] { (long)55,    (long)555,               (long)1555                }, // HIGHEST_SCORE_PER_STONE
            new long[] { (long)22,    (long)33,                (long)55                  }, // MOST_STONES_PER_TURN
            new long[] { (long)17,    (long)25,                (long)33                  }, // LONGEST_CHAIN
            new long[] { (long)8,     (long)12,                (long)16                  }, // LONGEST_LOOP
            new long[] { (long)17,    (long)25,                (long)33                  }, // LONGEST_STREAK
            new long[] { (long)7,     (long)12,                (long)20                  }, // LONGEST_CHAIN_OF_GOLDEN_STONES
            new long[] { (long)3,     (long)5,                 (long)9                   }, // MOST_STONES_INSIDE_KUCHIBI
            new long[] { (long)3,     (long)4,                 (long)6                   }, // MOST_BOMBS_PER_TURN
            new long[] { (long)1,     (long)2,                 (long)3                   }, // MOST_COMBOS_PER_TURN
            new long[] { (long)2,     (long)3,                 (long)4                   }, // MOST_SKULLS_PER_TURN
            new long[] { (long)10,    (long)20,                (long)50                  }, // MOST_GOLDEN_STONES
            new long[] { (long)3,     (long)4,                 (long)6                   }, // MOST_MULTIPLIERS_PER_TURN
            new long[] { (long)9,     (long)18,                (long)32                  }, // HIGHEST_ACCUMULATED_MULTIPLIER

            new long[] { (long)180000000000, (long)864000000000, (long)4320000000000        }, // TOTAL_PLAYTIME
            new long[] { (long)500000, (long)2500000,          (long)12500000            }, // TOTAL_SCORE
            new long[] { (long)10000,  (long)50000,            (long)250000              }, // TOTAL_STONES
            new long[] { (long)1200,   (long)4800,             (long)14400               }, // TOTAL_IGNITIONS
            new long[] { (long)50,     (long)250,              (long)1250                }, // TOTAL_LEVELS
            new long[] { (long)50,     (long)250,              (long)1250                }, // TOTAL_LOOPS
            new long[] { (long)50,     (long)250,              (long)1250                }, // TOTAL_STREAKS
            new long[] { (long)25,     (long)100,              (long)400                 }, // TOTAL_KUCHIBIS
            new long[] { (long)50,     (long)250,              (long)1250                }, // TOTAL_JOKERS
            new long[] { (long)50,     (long)250,              (long)1250                }, // TOTAL_BOMBS
            new long[] { (long)25,     (long)100,              (long)400                 }, // TOTAL_COMBOS
            new long[] { (long)50,     (long)250,              (long)1250                }, // TOTAL_SKULLS
            new long[] { (long)25,     (long)100,              (long)400                 }, // TOTAL_GOLDEN_STONES
            new long[] { (long)50,     (long)250,              (long)1250                }, // TOTAL_MULTIPLIERS

            #endregion
        };

        #endregion

        #region Structs and enums

        /// <summary>
        /// One record per medal type: the best value (per-turn types) or the summed value (total
        /// types) and the highest medal earned; it is written as a long followed by an int.
        /// </summary>
        public struct MedalInfo
        {
            public long mValue;
            public Medal mMedal;

            public MedalInfo(TypedReader reader)
            {
                this.mValue = reader.readLong();
                this.mMedal = (Medal)reader.readInt();
            }

            public void write(TypedWriter writer)
            {
                writer.write(this.mValue);
                writer.write((int)this.mMedal);
            }
        }

        public enum Medal
        {
            NONE,
            BRONZE,
            SILVER,
            GOLD
        }

        public enum MedalType
        {
            HIGHEST_SCORE_PER_TURN,
            HIGHEST_SCORE_PER_STONE,
            MOST_STONES_PER_TURN,
            LONGEST_CHAIN,
            LONGEST_LOOP,
            LONGEST_STREAK,
            LONGEST_CHAIN_OF_GOLDEN_STONES,
            MOST_STONES_INSIDE_KUCHIBI,
            MOST_BOMBS_PER_TURN,
            MOST_COMBOS_PER_TURN,
            MOST_SKULLS_PER_TURN,
            MOST_GOLDEN_STONES,
            MOST_MULTIPLIERS_PER_TURN,
            HIGHEST_ACCUMULATED_MULTIPLIER,
            TOTAL_PLAYTIME,
            TOTAL_SCORE,
            TOTAL_STONES,
            TOTAL_IGNITIONS,
            TOTAL_LEVELS,
            TOTAL_LOOPS,
            TOTAL_STREAKS,
            TOTAL_KUCHIBIS,
            TOTAL_JOKERS,
            TOTAL_BOMBS,
            TOTAL_COMBOS,
            TOTAL_SKULLS,
            TOTAL_GOLDEN_STONES,
            TOTAL_MULTIPLIERS,
        }

        #endregion

        public MedalData()
        {
            this.mMedalInfos = new MedalInfo[TYPE_COUNT];
            this.mValueBuffer = new long[SPECIAL_TYPE_COUNT];
            this.mReplayData = new byte[SPECIAL_TYPE_COUNT][];
        }

        /// <summary>
        /// Chains to the default constructor to allocate the arrays, then reads 28 records followed
        /// by 14 replay blobs, the same order write produces.
        /// </summary>
        public MedalData(TypedReader reader) : this()
        {
            for (int i = 0; i < TYPE_COUNT; i++)
            {
                this.mMedalInfos[i] = new MedalInfo(reader);
            }

            for (int i = 0; i < SPECIAL_TYPE_COUNT; i++)
            {
                this.mReplayData[i] = reader.readBytes();
            }
        }

        public void write(TypedWriter writer)
        {
            for (int i = 0; i < TYPE_COUNT; i++)
            {
                this.mMedalInfos[i].write(writer);
            }

            for (int i = 0; i < SPECIAL_TYPE_COUNT; i++)
            {
                writer.write(this.mReplayData[i]);
            }
        }

        /// <summary>
        /// Outside replay mode the buffer is also cleared, so values left in it do not count toward
        /// the first turn.
        /// </summary>
        public void init(MedalNotifier notifier, bool replayMode)
        {
            if (!replayMode)
            {
                this.mNotifier = notifier;
                Array.Clear(this.mValueBuffer, 0, this.mValueBuffer.Length);
            }
            else
            {
                this.mNotifier = null;
            }
        }

        /// <summary>
        /// Runs once per turn after the register calls: each per-turn value strictly above its
        /// record replaces the record; an equal value changes nothing.
        /// </summary>
        public void completeTurn(TypedMemoryWriter turnDataWriter)
        {
            if (this.mNotifier == null)
            {
                return;
            }

            byte[] turnData = null;

            for (int i = 0; i < SPECIAL_TYPE_COUNT; i++)
            {
                if (this.mValueBuffer[i] > this.mMedalInfos[i].mValue)
                {
                    this.mMedalInfos[i].mValue = this.mValueBuffer[i];
                    Medal medal = getMedalForValue((MedalType)i, this.mValueBuffer[i]);

                    // A higher medal is announced. A new record within a medal already earned
                    // still refreshes the stored replay, and a record below bronze stores none.
                    if (medal > this.mMedalInfos[i].mMedal)
                    {
                        this.mMedalInfos[i].mMedal = medal;
                        mNotifier.showNotification((MedalType)i, medal);

                        // The turn bytes are fetched at most once per call, and every type that
                        // set a record this turn shares that same array.
                        if (turnData == null)
                        {
                            turnData = turnDataWriter.toArray();
                        }
                        this.mReplayData[i] = turnData;
                    }
                    else if (medal > Medal.NONE)
                    {
                        if (turnData == null)
                        {
                            turnData = turnDataWriter.toArray();
                        }
                        this.mReplayData[i] = turnData;
                    }
                }
            }

            Array.Clear(this.mValueBuffer, 0, this.mValueBuffer.Length);
        }

        /// <summary>
        /// Adds to the type's turn value, so three calls of 2 leave 6 for completeTurn to compare.
        /// </summary>
        public void registerAccumulatedValue(long value, MedalType type)
        {
            if (this.mNotifier == null)
            {
                return;
            }

            this.mValueBuffer[(int)type] += value;
        }

        /// <summary>
        /// Keeps the largest value seen this turn, so calls with 5, 9 and 3 leave 9.
        /// </summary>
        public void registerMaximumValue(long value, MedalType type)
        {
            if (this.mNotifier == null)
            {
                return;
            }

            this.mValueBuffer[(int)type] = Math.Max(this.mValueBuffer[(int)type], value);
        }

        /// <summary>
        /// Total types are updated right away, without the turn buffer or replay data; e.g.
        /// TOTAL_LOOPS at 240 plus 10 reaches 250 and earns silver if bronze was the best medal.
        /// </summary>
        public void registerTotalValue(long value, MedalType type)
        {
            if (this.mNotifier == null)
            {
                return;
            }

            this.mMedalInfos[(int)type].mValue += value;
            Medal medal = getMedalForValue(type, this.mMedalInfos[(int)type].mValue);

            if (medal > this.mMedalInfos[(int)type].mMedal)
            {
                this.mMedalInfos[(int)type].mMedal = medal;
                mNotifier.showNotification(type, medal);
            }
        }

        /// <summary>
        /// Counts across all 28 records, so passing NONE gives the number of types with no medal
        /// yet.
        /// </summary>
        public int getMedalCount(Medal medal)
        {
            int count = 0;
            foreach (MedalInfo info in this.mMedalInfos)
            {
                if (info.mMedal == medal)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Enumerates boxed copies of the MedalInfo structs, so changes made through the enumerator
        /// do not reach the stored records.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return this.mMedalInfos.GetEnumerator();
        }

        /// <summary>
        /// Total types have no replay slot and always yield null.
        /// </summary>
        public byte[] getReplayData(MedalType type)
        {
            return (int)type < SPECIAL_TYPE_COUNT ? this.mReplayData[(int)type] : null;
        }

        /// <summary>
        /// Tests from gold down so the highest level reached wins; e.g. LONGEST_LOOP 12 fails gold
        /// at 16, meets silver at 12 and returns SILVER.
        /// </summary>
        private static Medal getMedalForValue(MedalType type, long value)
        {
            if (value >= MEDAL_THRESHOLDS[(int)type][2])
            {
                return Medal.GOLD;
            }

            if (value >= MEDAL_THRESHOLDS[(int)type][1])
            {
                return Medal.SILVER;
            }

            if (value >= MEDAL_THRESHOLDS[(int)type][0])
            {
                return Medal.BRONZE;
            }

            return Medal.NONE;
        }

        /// <summary>
        /// medal must be BRONZE, SILVER or GOLD, since NONE would map to column -1.
        /// </summary>
        public static long getThreshold(MedalType type, Medal medal)
        {
            return MEDAL_THRESHOLDS[(int)type][(int)medal - 1];
        }
    }
}
