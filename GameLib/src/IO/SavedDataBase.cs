using System;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;


namespace GameLib.IO
{
    /// <summary>
    /// abstract base class for saved games with GUID saving/loading & base infrastructure
    /// </summary>

    public abstract class SavedDataBase
    {
        #region members

        /// <summary>
        /// object to synchronize modifications
        /// </summary>
        protected readonly object CHANGE_SYNC = new object();

        /// <summary>
        /// store unique ID that changes when this is a new save or another save has been loaded or saved
        /// </summary>
        private Guid mGuid;

        /// <summary>
        /// name of the storage container
        /// </summary>
        protected String mContainerName;

        /// <summary>
        /// filename to save/load
        /// </summary>
        protected String mFilename;

        /// <summary>
        /// the GameBase, that has a reference to the needed StorageDevice
        /// </summary>
        protected GameBase mMyGame;

        /// <summary>
        /// what kind of saving is used
        /// </summary>
        private SaveWorker.StorageType mType;

        #endregion

        #region properties

        public SaveWorker.StorageType Type
        {
            get { return mType; }
        }

        #endregion


        #region constructor

        /// <summary>
        /// Loading happens here, so the virtual loadData and initFreshData run before any subclass
        /// constructor body. File layout: 16 GUID bytes, then whatever saveData(FileStream) writes.
        /// A missing device or missing file gives fresh data with a new GUID. A present but
        /// disconnected device throws StorageDeviceNotConnectedException.
        /// </summary>
        public SavedDataBase(SaveWorker.StorageType type, String filename, GameBase myGame)
        {
            mType = type;
            mFilename = filename;
            mMyGame = myGame;

            // Determine the name of the storage container to use and the name of the 
            // save game file.

            if (mType == GameLib.IO.SaveWorker.StorageType.GAME)
            {
                mContainerName = getGameDataStorageContainerName(mMyGame);
            }
            else
            {
                // Player data gets one container per gamertag. All players without a profile share
                // one container.
                if (mMyGame.GameInitComponent.Player != null)
                {
                    mContainerName = mMyGame.GameName + " - Data of " + mMyGame.GameInitComponent.Gamertag;
                }
                else
                {
                    mContainerName = mMyGame.GameName + " - Data of player without profile";
                }
            }

            // -----------Have to choose storage device!-----------
            StorageDevice storageDevice = myGame.SaveWorker.StorageDevice;
            // With no storage device chosen, fresh data lives only in memory and nothing is
            // written.
            if (storageDevice == null)
            {
                initFreshDataAndGuid();
                return;
            }


            if (storageDevice.IsConnected)
            {
                StorageContainer container = null;
                FileStream fs = null;
                try
                {
                    // container for game settings & scores
                    container = storageDevice.OpenContainer(mContainerName);
                    string pathname = Path.Combine(container.Path, mFilename);
                    if (File.Exists(pathname))
                    {
                        // read data version
                        fs = File.Open(pathname, FileMode.Open, FileAccess.Read);
                        BinaryReader reader = new BinaryReader(fs);
                        // This instance keeps the file's GUID, so a later save can detect a file
                        // that was recreated with another GUID in the meantime.
                        mGuid = new Guid(reader.ReadBytes(16));
                        // loadData continues on the same stream right after the GUID bytes. The
                        // BinaryReader is left undisposed because disposing it would close fs.
                        loadData(fs);
                    }
                    else
                    {
                        initFreshDataAndGuid();
                    }
                }
                catch (Exception ex)
                {
                    // A disconnect during loading becomes StorageDeviceNotConnectedException
                    // instead of the error dialog. The finally block still runs.
                    if (!storageDevice.IsConnected)
                    {
                        throw new StorageDeviceNotConnectedException();
                    }

                    mMyGame.MessageBoxQueue.addMessage(mMyGame.getResourceText("saveWorker_errorLoadingDialog_title"),
                        mType == GameLib.IO.SaveWorker.StorageType.GAME ?
                        mMyGame.getResourceText("saveWorker_errorLoadingDialog_msg_GameData") : mMyGame.getResourceText("saveWorker_errorLoadingDialog_msg_PlayerData"),
                        GameLib.UI.MessageBoxQueue.OK_BUTTON, 0, GameLib.UI.MessageBoxQueue.Icon.RED_X,
                        null, null);

                    // cleanup - close streams and container
                    try
                    {
                        // fs or container is null when the failure came before they were opened.
                        // Every close is wrapped, so null or already closed objects are ignored.
                        // The finally block closes them again.
                        fs.Close();
                    }
                    catch (Exception)
                    { }
                    try
                    {
                        container.Dispose();
                    }
                    catch (Exception)
                    { }

                    // continue with new data...
                    initFreshDataAndGuid();

                    // ... and do a save to create new file
                    try
                    {
                        // Only mFilename is deleted, not the rest of the container, and then fresh
                        // data is written to a new file. Failures are swallowed, and the fresh data
                        // then stays only in memory.
                        container = storageDevice.OpenContainer(mContainerName);
                        File.Delete(Path.Combine(container.Path, mFilename));
                        // The GUID check is skipped because the old file has just been deleted.
                        saveData(container, true);
                    }
                    catch (Exception e)
                    { }
                }
                finally
                {
                    // cleanup - close streams and container
                    try
                    {
                        fs.Close();
                    }
                    catch (Exception)
                    { }
                    try
                    {
                        // Disposes whichever container is current, including the one reopened in
                        // the catch block.
                        container.Dispose();
                    }
                    catch (Exception)
                    { }
                }
            }
            else
            {
                // The device exists but is not connected.
                throw new StorageDeviceNotConnectedException();
            }
        }

        #endregion



        #region virtual methods to override (abstract)

        /// <summary>
        /// save data to FileStream
        /// </summary>
        /// <param name="sout"> stream to write data to </param>
        protected abstract void saveData(FileStream sout);

        /// <summary>
        /// load data from FileStream
        /// </summary>
        /// <param name="sin"> stream to read data from </param>
        protected abstract void loadData(FileStream sin);

        /// <summary>
        /// called when no file for loading exists or when loading went wrong
        /// so put in something like default savedata here
        /// </summary>
        protected abstract void initFreshData();

        #endregion


        #region Helpers

        /// <summary>
        /// overwrite to return true in subclasses that shouldn't consider the current GUID for determing data overwrites
        /// useful for internet files to be always overwritten / not checked for overwrites
        /// </summary>
        /// <returns></returns>
        protected virtual Boolean ignoreGuid()
        {
            return false;
        }

        /// <summary>
        ///  on load failure fresh data with new guid
        /// </summary>
        private void initFreshDataAndGuid()
        {
            // A fresh GUID matches no existing file. Overwriting one then needs
            // overwriteMismatchedGuid or ignoreGuid().
            mGuid = Guid.NewGuid();
            initFreshData();
        }
        #endregion


        /// <summary>
        /// thrown when saving was not successful because the saved file was changed before
        /// </summary>
        public class WrongGuidException : Exception
        {
            public WrongGuidException() { }
        }

        /// <summary>
        /// save data to StorageDevice (overwrite existing data)
        /// </summary>
        public void saveData(Boolean overwriteMismatchedGuid)
        {
            StorageDevice storageDevice = mMyGame.SaveWorker.StorageDevice;
            // Without a storage device the save is skipped silently.
            if (storageDevice == null)
            {
                return;
            }

            if (storageDevice.IsConnected)
            {
                StorageContainer container = null;
                try
                {
                    container = storageDevice.OpenContainer(mContainerName);

                    // ignoreGuid() lets a subclass overwrite always, whatever the caller passes.
                    saveData(container, overwriteMismatchedGuid || ignoreGuid());
                }
                catch (WrongGuidException ex)
                {
                    // must be handled in the upper layers !
                    throw ex;
                }
                catch (Exception ex)
                {
                    // A disconnect becomes StorageDeviceNotConnectedException. Any other error
                    // only queues the dialog and returns normally, so the caller cannot tell the
                    // save failed.
                    if (!storageDevice.IsConnected)
                    {
                        throw new StorageDeviceNotConnectedException();
                    }

                    mMyGame.MessageBoxQueue.addMessage(mMyGame.getResourceText("saveWorker_errorSavingDialog_title"),
                        mType == GameLib.IO.SaveWorker.StorageType.GAME ?
                        mMyGame.getResourceText("saveWorker_errorSavingDialog_msg_GameData") : mMyGame.getResourceText("saveWorker_errorSavingDialog_msg_PlayerData"),
                        GameLib.UI.MessageBoxQueue.OK_BUTTON, 0, GameLib.UI.MessageBoxQueue.Icon.RED_X,
                        null, null);
                }
                finally
                {
                    // cleanup - close stream and container
                    try
                    {
                        // container is null when OpenContainer threw.
                        container.Dispose();
                    }
                    catch (Exception)
                    { }
                }
            }
            else
            {
                throw new StorageDeviceNotConnectedException();
            }
        }

        /// <summary>
        /// save data to StorageDevice (overwrite existing data)
        /// </summary>
        /// <param name="overwriteMismatchedGuid">when saving to a new save file the GUIDs mostly won't match, when enabled overwrites don't throw WrongGuidException</param>
        private void saveData(StorageContainer container, Boolean overwriteMismatchedGuid)
        {
            // Writes the 16 GUID bytes followed by the subclass data. mGuid itself is never
            // changed by saving.
            FileStream fs = null;
            try
            {
                string pathname = Path.Combine(container.Path, mFilename);

                // ensure guids match
                if (!overwriteMismatchedGuid)
                {
                    // Throws WrongGuidException when the file on disk carries a GUID other than
                    // this instance's, for example because it was freshly created elsewhere after
                    // this instance loaded.
                    if (File.Exists(pathname))
                    {
                        // Compare guids
                        FileStream reader = null;
                        try
                        {
                            // read data version
                            reader = File.Open(pathname, FileMode.Open, FileAccess.Read);
                            BinaryReader br = new BinaryReader(reader);
                            Guid curGuid = new Guid(br.ReadBytes(16));
                            if (!mGuid.Equals(curGuid))
                            {
                                throw new WrongGuidException();
                            }
                        }
                        catch (IOException)
                        { }
                        finally
                        {
                            try
                            {
                                reader.Close();
                            }
                            catch (Exception)
                            { }
                        }
                    }
                }

                // Create or override the file
                fs = File.Open(pathname, FileMode.Create, FileAccess.Write);
                // FileMode.Create truncates the file, so no tail of longer old data remains after
                // the new data.
                BinaryWriter writer = new BinaryWriter(fs);
                writer.Write(mGuid.ToByteArray());
                // Pushes the header into fs before the subclass writes to the same stream
                // directly.
                writer.Flush();

                // Write Data
                lock (CHANGE_SYNC)
                {
                    // Held while serializing, so changes that also lock CHANGE_SYNC cannot
                    // interleave with the write. The GUID check and header are outside the lock.
                    saveData(fs);
                }
            }
            finally
            {
                try
                {
                    // fs is null when the GUID check threw before the file was opened.
                    fs.Close();
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// generate a string indicating the container name from a GameBase
        /// </summary>
        /// <returns></returns>
        public static String getGameDataStorageContainerName(GameBase myGame)
        {
            // Every StorageType.GAME instance of the game uses this one name, whichever player is
            // signed in.
            return myGame.GameName + " - Shared Game Data";
        }

    }
}
