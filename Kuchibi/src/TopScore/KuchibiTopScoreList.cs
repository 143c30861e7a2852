/*
 * A top-score list capped at MAX_ENTRY_COUNT entries. Both readEntry overrides build a
 * KuchibiTopScoreEntry, one from a TypedReader and one from a network PacketReader.
 */
using GameLib.IO;
using GameLib.TopScore;
using Microsoft.Xna.Framework.Net;

namespace Kuchibi.TopScore
{
    public class KuchibiTopScoreList : TopScoreList
    {
        public const int MAX_ENTRY_COUNT = 1000;

        public KuchibiTopScoreList() : base(MAX_ENTRY_COUNT)
        {

        }

        public KuchibiTopScoreList(TypedReader reader) : base(reader)
        {
            
        }

        protected override TopScoreEntry readEntry(TypedReader reader)
        {
            return new KuchibiTopScoreEntry(reader);
        }

        protected override TopScoreEntry readEntry(PacketReader reader)
        {
            return new KuchibiTopScoreEntry(reader);
        }
    }
}
