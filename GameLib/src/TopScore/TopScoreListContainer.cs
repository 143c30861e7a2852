/*
 * Stores a set of top score lists as shared game data and exchanges their local entries with other
 * machines. The base constructor either loads a file, through loadData, or calls initFreshData, so
 * the list array exists before any derived constructor body runs. Saving writes the ID, the list
 * count and each list. For network sync, startSynchronization readies the lists. Each
 * writeTransferRecord call emits one record until it returns true, and readTransferRecord consumes
 * records until the container end arrives. endSynchronization then queues a save if anything
 * changed. Entry additions and file writes share the CHANGE_SYNC lock.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using GameLib.Net;
using GameLib.IO;

namespace GameLib.TopScore
{
    public abstract class TopScoreListContainer : SavedDataBase, IOnlineSyncTarget
    {
        #region constants

        /// <summary>
        /// marker for transferring list entries
        /// </summary>
        private const byte MARKER_ENTRY = 0;

        /// <summary>
        /// marker for transferring end of LIST
        /// </summary>
        private const byte MARKER_LIST_END = 1;

        /// <summary>
        /// marker for transferring end of Container
        /// </summary>
        private const byte MARKER_CONTAINER_END = 2;

        #endregion


        #region variables

        private TopScoreList[] mScoreLists;
        /// <summary>
        /// Set when any received entry altered a list during the current synchronization.
        /// </summary>
        private Boolean mChanged;

        /// <summary>
        /// transfer data
        /// </summary>
        private int mTransferCurrentListIndex;
        private int mTransferCurrentEntryIndex;

        #endregion


        #region properties

        public int ID
        {
            get { return mID; }
        }

        #endregion


        #region abstract methods

        protected abstract int getDataVersion();
        /// <summary>
        /// These run from the base constructor, before any subclass constructor body, so they must
        /// not rely on fields the subclass sets there.
        /// </summary>
        protected abstract int getListCount();
        protected abstract TopScoreList createList(int index);
        protected abstract TopScoreList readList(TypedReader reader);

        #endregion


        #region transfer data

        private int mID;

        #endregion


        /// <summary>
        /// create and synchronize from saved data a new container
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="myGame"></param>
        public TopScoreListContainer(String filename, GameBase myGame)
            : base(SaveWorker.StorageType.GAME, filename, myGame)
        { }


        #region overrides

        /// <summary>
        /// mark high scores with different GUID to allow loading older, because overwriting existing high scores should still be possible
        /// </summary>
        /// <returns></returns>
        protected override Boolean ignoreGuid()
        {
            // The base saveData combines this with the caller's flag, so writes here always go
            // ahead even when the file's GUID differs.
            return true;
        }

        protected override void saveData(FileStream sout)
        {
            // The data version goes to the writer, so the file is written in the format of the
            // current version.
            TypedWriter writer = new TypedWriter(sout, getDataVersion());
            writer.write(mID);
            writer.write(mScoreLists.Length);

            foreach (TopScoreList list in mScoreLists)
            {
                list.write(writer);
            }
        }

        protected override void loadData(FileStream sin)
        {
            TypedReader reader = new TypedReader(sin);
            mID = reader.readInt();

            int len = reader.readInt();
            // The list count comes from the file, not getListCount, so a file with a different
            // number of lists keeps its own count.
            mScoreLists = new TopScoreList[len];
            for (int i = 0; i < len; i++)
            {
                mScoreLists[i] = readList(reader);
            }
        }

        protected override void initFreshData()
        {
            int len = getListCount();
            // A fresh container gets a new random ID; a loaded one keeps the ID stored in its
            // file.
            mID = new Random().Next();
            mScoreLists = new TopScoreList[len];
            for (int i = 0; i < len; i++)
            {
                mScoreLists[i] = createList(i);
            }
        }
        #endregion


        #region convenient

        /// <summary>
        /// add an entry to the top score list
        /// </summary>
        /// <param name="listIndex"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        public Boolean addEntry(int listIndex, TopScoreEntry entry)
        {
            // The base class holds the same lock while writing the file, so an addition never
            // lands in the middle of a save.
            lock (CHANGE_SYNC)
            {
                return mScoreLists[listIndex].addEntry(entry);
            }
        }


        public int getListSize(int listIndex)
        {
            return mScoreLists[listIndex].Count;
        }

        /// <summary>
        /// get the index of the given Gamertag in the spezified list
        /// </summary>
        /// <param name="gamertag"></param>
        /// <returns></returns>
        public int indexOf(int listIndex, String gamertag)
        {
            return mScoreLists[listIndex].getIndex(gamertag);
        }


        /// <summary>
        /// fill given page (to start at index in list) with the required topscoreentries for drawing
        /// </summary>
        /// <param name="listIndex"></param>
        /// <param name="index"></param>
        /// <param name="page"></param>
        public void fillPage(int listIndex, int index, TopScoreEntry[] page)
        {
            mScoreLists[listIndex].fillPage(index, page);
        }


        #endregion


        #region interface IOnlineSyncTarget

        public void startSynchronization()
        {
            mChanged = false;

            foreach (TopScoreList scorelist in mScoreLists)
            {
                scorelist.initForTransfer();
            }
        }

        public void endSynchronization()
        {
            if (mChanged)
            {
                mMyGame.SaveWorker.addSaveClient(this);
                // Queues this container for saving at most once per synchronization, and only when
                // a received entry changed a list.
                mChanged = false;
            }
        }

        public void prepareForSending()
        {
            mTransferCurrentListIndex = 0;
            mTransferCurrentEntryIndex = 0;
        }

        public void prepareForReceiving()
        {
            // Only the list index is reset, because entries are matched by the list index sent
            // with each record.
            mTransferCurrentListIndex = 0;
        }

        public Boolean readTransferRecord(PacketReader reader)
        {
            byte marker = reader.ReadByte();

            switch (marker)
            {
                case MARKER_ENTRY:
                    int newListIndex = reader.ReadByte();
                    // An entry is read only when its list index equals the receiver's current
                    // list, which advances on each LIST_END. This stays in step because the sender
                    // advances its own index before sending that marker.
                    if (mTransferCurrentListIndex < mScoreLists.Length && newListIndex == mTransferCurrentListIndex)
                    {
                        lock (CHANGE_SYNC)
                        {
                            mChanged |= mScoreLists[mTransferCurrentListIndex].readTransferEntry(reader);
                        }
                    }
                    else if (mScoreLists.Length > 0)
                    {
                        // arrived list is not the current one (or not present locally) => skip entry
                        mScoreLists[Math.Min(mTransferCurrentListIndex, mScoreLists.Length - 1)].skipTransferEntry(reader);
                    }
                    break;

                case MARKER_LIST_END:
                    mTransferCurrentListIndex++;
                    break;

                case MARKER_CONTAINER_END:
                    return true;
            }
            // LIST_END and any unrecognized marker both return false, so reading continues until
            // CONTAINER_END.
            return false;
        }

        public Boolean writeTransferRecord(PacketWriter writer)
        {
            TopScoreList list = mScoreLists[mTransferCurrentListIndex];

            // Entries that are not local are skipped, sleeping 1 ms for each, so at most one entry
            // is written per call.
            while (mTransferCurrentEntryIndex < list.Count)
            {
                if (list.isLocalEntry(mTransferCurrentEntryIndex))
                {
                    writer.Write(MARKER_ENTRY);

                    writer.Write((byte)mTransferCurrentListIndex);
                    list.writerTransferEntry(writer, mTransferCurrentEntryIndex++);
                    // Returning false tells the caller that more records follow. For example, with
                    // two lists and only entry 1 of list 0 local, the calls emit ENTRY, LIST_END,
                    // list 1's records, then CONTAINER_END.
                    return false;
                }
                else
                {
                    mTransferCurrentEntryIndex++;
                    Thread.Sleep(1);
                }
            }

            // end of list
            mTransferCurrentListIndex++;
            // The index advances before LIST_END is written. The last list gets no LIST_END;
            // CONTAINER_END follows it directly.
            if (mTransferCurrentListIndex < mScoreLists.Length)
            {
                writer.Write(MARKER_LIST_END);
                mTransferCurrentEntryIndex = 0;
                return false;
            }
            else
            {
                // end of container
                writer.Write(MARKER_CONTAINER_END);
                return true;
            }
        }

        #endregion
    }
}
