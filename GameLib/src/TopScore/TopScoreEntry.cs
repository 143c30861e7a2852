using System.Linq;
using GameLib.IO;
using Microsoft.Xna.Framework.Net;

namespace GameLib.TopScore
{
    /// <summary>
    /// Base for score entries that are saved locally or exchanged over the network. Subclasses add
    /// the score fields and the ordering.
    /// </summary>
    public abstract class TopScoreEntry
    {
        private bool mIsLocalEntry;
        private string mGamertag;

        /// <summary>
        /// A comparator for sorting the top score entries
        /// </summary>
        /// <param name="other">Another TopScoreEntry</param>
        /// <returns>1 if this entry is better, -1 if other entry is better, 0 if they rank the same</returns>
        public abstract int compareTo(TopScoreEntry other);

        public bool IsLocalEntry{
            get{
                return mIsLocalEntry;
            }
            set{
                mIsLocalEntry = value;
            }
        }

        public string Gamertag
        {
            get
            {
                return mGamertag;
            }
        }

        /// <summary>
        /// Create a new, empty, local TopScoreEntry
        /// </summary>
        /// <param name="gamertag">The user's name.</param>
        protected TopScoreEntry(string gamertag)
        {
            mGamertag = gamertag;
            mIsLocalEntry = true;
        }
        
        /// <summary>
        /// Construct a new entry with score from an already open stream to the saved high-score file
        /// </summary>
        /// <param name="reader">A TypedReader attached to the high score file on disk</param>
        protected TopScoreEntry(TypedReader reader)
        {
            // The gamertag is read first. Subclass constructors must read their own fields after
            // it, and write must emit them in the same order.
            mGamertag = reader.readString();
            mIsLocalEntry = true;
        }
        
        /// <summary>
        /// Construct a new entry with score from a reader from another PC
        /// </summary>
        /// <param name="reader">A PacketReader attached to a received high score entry</param>
        protected TopScoreEntry(PacketReader reader)
        {
            mGamertag = reader.ReadString();
            // Entries received from another machine are marked as not local.
            mIsLocalEntry = false;
        }

        /// <summary>
        /// Serialize the data into a TypedWriter.
        /// </summary>
        /// <param name="writer">A TypedWriter instance</param>
        public virtual void write(TypedWriter writer)
        {
            writer.write(mGamertag);
        }
        
        /// <summary>
        /// Serialize the data into a PacketWriter.
        /// </summary>
        /// <param name="writer">A PacketWriter instance</param>
        public virtual void write(PacketWriter writer)
        {
            writer.Write(mGamertag);
        }
        
        /// <summary>
        /// Checks if this TopScoreEntry is manipulated.
        /// The name length must be between 1 and 15 characters.
        /// Only letters, numbers and space-sign is legal.
        /// </summary>
        /// <returns>True if this TopScoreEntry is valid.</returns>
        public virtual bool isLegal()
        {
            // A null, empty or over-15-character gamertag fails before any character is checked.
            if (mGamertag == null || mGamertag.Length < 1 || mGamertag.Length > 15)
            {
                return false;
            }
            for (int index = 0; index < mGamertag.Length; index++)
            {
                char c = mGamertag[index];
                // Each character must be a space or fall within one of the three code ranges
                // below. A single other character rejects the entry.
                if (c != ' ' &&
                    (c < (char)65 || c > (char)93) &&
                    (c < (char)97 || c > (char)122) &&
                    (c < (char)48 || c > (char)57))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
