using System;
using System.Collections.Generic;
using GameLib.IO;
using Microsoft.Xna.Framework.Net;

namespace GameLib.TopScore
{
    /// <summary>
    /// One top score list: entries sorted best first (by TopScoreEntry.compareTo), at most one entry
    /// per gamertag, capped at its maximum entry count. Saved layout: the maximum, the count, then
    /// each entry. Entries received from other players merge in the same way as local ones.
    /// </summary>
    public abstract class TopScoreList
    {
        private readonly int mMaxEntryCount;
        private readonly List<TopScoreEntry> mEntries;

        protected abstract TopScoreEntry readEntry(TypedReader reader);
        protected abstract TopScoreEntry readEntry(PacketReader reader);

        public TopScoreList(int maxEntryCount)
        {
            mMaxEntryCount = maxEntryCount;
            mEntries = new List<TopScoreEntry>();
        }

        public TopScoreList(TypedReader reader)
        {
            mMaxEntryCount = reader.readInt();
            int count = reader.readInt();
            mEntries = new List<TopScoreEntry>(count);
            for (int i = 0; i < count; i++)
            {
                mEntries.Add(readEntry(reader));
            }
        }

        public int Count
        {
            get { return mEntries.Count; }
        }

        public void write(TypedWriter writer)
        {
            writer.write(mMaxEntryCount);
            writer.write(mEntries.Count);
            foreach (TopScoreEntry entry in mEntries)
            {
                entry.write(writer);
            }
        }

        /// <summary>
        /// Puts the entry in its place. A gamertag already listed keeps only its better entry; an
        /// entry that falls below the maximum count is dropped.
        /// </summary>
        /// <returns>true if the list changed</returns>
        public bool addEntry(TopScoreEntry entry)
        {
            int existing = getIndex(entry.Gamertag);
            if (existing >= 0)
            {
                if (entry.compareTo(mEntries[existing]) <= 0)
                {
                    return false;
                }
                mEntries.RemoveAt(existing);
            }
            int index = 0;
            while (index < mEntries.Count && entry.compareTo(mEntries[index]) <= 0)
            {
                index++;
            }
            if (index >= mMaxEntryCount)
            {
                return false;
            }
            mEntries.Insert(index, entry);
            if (mEntries.Count > mMaxEntryCount)
            {
                mEntries.RemoveAt(mEntries.Count - 1);
            }
            return true;
        }

        /// <returns>the index of the gamertag's entry, or -1</returns>
        public int getIndex(string gamertag)
        {
            return mEntries.FindIndex(e => e.Gamertag == gamertag);
        }

        /// <summary>
        /// Fills the page with the entries from index on; places past the end of the list are null.
        /// </summary>
        public void fillPage(int index, TopScoreEntry[] page)
        {
            for (int i = 0; i < page.Length; i++)
            {
                int entryIndex = index + i;
                page[i] = entryIndex >= 0 && entryIndex < mEntries.Count ? mEntries[entryIndex] : null;
            }
        }

        /// <summary>
        /// Called at the start of each exchange round. A list keeps no state between rounds, so
        /// there is nothing to reset here.
        /// </summary>
        public virtual void initForTransfer()
        {
        }

        /// <summary>
        /// Reads one received entry and merges it; an entry that fails isLegal() is dropped.
        /// </summary>
        /// <returns>true if the list changed</returns>
        public bool readTransferEntry(PacketReader reader)
        {
            TopScoreEntry entry = readEntry(reader);
            return entry.isLegal() && addEntry(entry);
        }

        /// <summary>
        /// Reads one received entry off the packet without keeping it.
        /// </summary>
        public void skipTransferEntry(PacketReader reader)
        {
            readEntry(reader);
        }

        public bool isLocalEntry(int index)
        {
            return mEntries[index].IsLocalEntry;
        }

        public void writerTransferEntry(PacketWriter writer, int index)
        {
            mEntries[index].write(writer);
        }
    }
}
