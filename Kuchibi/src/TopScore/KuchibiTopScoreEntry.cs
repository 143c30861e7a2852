/*
 * Top-score entry that adds a score and a level to the base entry. It can be built from a
 * highscore list entry, a stored file or a network packet, and entries are ordered by score and
 * then by level. Every reader and writer handles the base data first, then the score as a 64-bit
 * value, then the level as a 32-bit value, so these orders must stay matched.
 */
using GameLib.TopScore;
using Microsoft.Xna.Framework.Net;
using Entry = Kuchibi.HighscoreLists.Entry;
using GameLib.IO;

namespace Kuchibi.TopScore
{
    public class KuchibiTopScoreEntry : TopScoreEntry
    {
        public KuchibiTopScoreEntry(Entry entry)
            : base(entry.mGamertag)
        {
            mScore = entry.mScore;
            mLevel = entry.mLevel;
        }

        public KuchibiTopScoreEntry(TypedReader reader)
            : base(reader)
        {
            mScore = reader.readLong();
            mLevel = reader.readInt();
        }

        public KuchibiTopScoreEntry(PacketReader reader)
            : base(reader)
        {
            mScore = reader.ReadInt64();
            mLevel = reader.ReadInt32();
        }

        public override void write(TypedWriter writer)
        {
            base.write(writer);
            writer.write(mScore);
            writer.write(mLevel);
        }

        public override void write(PacketWriter writer)
        {
            base.write(writer);
            writer.Write(mScore);
            writer.Write(mLevel);
        }

        public override int compareTo(TopScoreEntry other)
        {
            // A higher score ranks higher. On a tie, the lower level ranks higher: 5000 at level 3
            // compares greater than 5000 at level 5.
            if (mScore < ((KuchibiTopScoreEntry)other).mScore) {
                return -1;
            }
            if (mScore > ((KuchibiTopScoreEntry)other).mScore) {
                return 1;
            }
            if (mLevel > ((KuchibiTopScoreEntry)other).mLevel) {
                return -1;
            }
            if (mLevel < ((KuchibiTopScoreEntry)other).mLevel) {
                return 1;
            }
            return 0;
        }

        public override bool isLegal()
        {
            // Rejects negative scores and levels below 1, in addition to the base checks.
            return mScore >= 0 && mLevel >= 1 && base.isLegal();
        }

        private long mScore;
        public long Score
        {
            get{return mScore;}
        }

        private int mLevel;
        public int Level {
            get{return mLevel;}
	    }
    }
}
