/*
 * Keeps one option, a title-safe zoom factor, in a file inside a storage container on the given
 * StorageDevice. The constructor loads it once. It falls back to -1 when there is no connected
 * device or no file yet, and to 8 when opening or reading throws. Every assignment to
 * TitleSafeZoomFactor rewrites the whole file through the private saveOptionsData pair. Nothing is
 * written when the device is missing or disconnected.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Storage;

namespace GameLib.IO
{
    public class OptionsData
    {
        private const string OPTIONS_DATA_FILE_NAME = "optionsdata.sav";
        private const int DATA_VERSION = 0;

        private int mTitleSafeZoomFactor;
        private string mContainerName;
        private StorageDevice mGameDevice;

        public int TitleSafeZoomFactor
        {
            get
            {
                return mTitleSafeZoomFactor;
            }
            set
            {
                mTitleSafeZoomFactor = value;
                // Saves on every set, even when the value is unchanged; a failed save is ignored
                // and the new value stays in memory.
                saveOptionsData();
            }
        }

        public OptionsData(StorageDevice gameDevice, string containerName)
        {
            mGameDevice = gameDevice;
            mContainerName = containerName;

            // Öppna filen eller skapa ny fil om den inte finns
            if (mGameDevice != null && mGameDevice.IsConnected)
            {
                // Both start as null so the finally block can reach them even when OpenContainer
                // or File.Open throws.
                StorageContainer container = null;
                FileStream stream = null;
                try
                {
                    container = mGameDevice.OpenContainer(mContainerName);

                    // Get the path of the save game
                    string filename = Path.Combine(container.Path, OPTIONS_DATA_FILE_NAME);

                    // Check to see whether the save exists
                    if (File.Exists(filename))
                    {
                        stream = File.Open(filename, FileMode.Open);
                        readOptionsData(new TypedReader(stream));
                    }
                    else
                    {
                        initFreshOptionsDataForFirstGameStart();
                    }
                }
                catch (Exception)
                {
                    // Any exception while opening the container or reading leaves the field at 8
                    // instead of the first-start value.
                    initFreshOptionsAfterReadException();
                }
                finally
                {
                    // The stream stays null when the file was missing or opening failed, and the
                    // container stays null if OpenContainer threw. Each close sits in its own try,
                    // so one failing close does not skip the other.
                    try
                    {
                        stream.Close();
                    }
                    catch (Exception) { }
                    try
                    {
                        // Close the container
                        container.Dispose();
                    }
                    catch (Exception) { }
                }
            }
            else
            {
                initFreshOptionsDataForFirstGameStart();
            }
        }


        private void saveOptionsData()
        {

            if (mGameDevice != null && mGameDevice.IsConnected)
            {
                StorageContainer container = null;
                FileStream stream = null;
                try
                {
                    // Open a storage container.
                    container = mGameDevice.OpenContainer(mContainerName);

                    // Get the path of the save game.
                    string filename = Path.Combine(container.Path, OPTIONS_DATA_FILE_NAME);

                    // Open the file, creating it if necessary
                    stream = File.Open(filename, FileMode.Create);
                    // FileMode.Create truncates an existing file, so each save replaces the
                    // previous contents with the current value.
                    saveOptionsData(new TypedWriter(stream, DATA_VERSION));
                }
                catch (Exception)
                {
                }
                finally
                {
                    try
                    {
                        stream.Close();
                    }
                    catch (Exception) { }
                    try
                    {
                        // Close the container
                        container.Dispose();
                    }
                    catch (Exception) { }
                }
            }

        }

        private void initFreshOptionsDataForFirstGameStart()
        {
            mTitleSafeZoomFactor = -1;
        }

        private void initFreshOptionsAfterReadException()
        {
            mTitleSafeZoomFactor = 8;
        }

        private void readOptionsData(TypedReader reader)
        {
            // Reads a single int, matching the single value written by
            // saveOptionsData(TypedWriter).
            mTitleSafeZoomFactor = reader.readInt();
        }

        private void saveOptionsData(TypedWriter writer)
        {
            writer.write(mTitleSafeZoomFactor);
        }

    }
}
