/*
 * Runs saves on its own background thread: callers enqueue SavedDataBase clients, and the worker
 * saves them one at a time in queue order. A save can fail because the storage device is gone or
 * the guid does not match. The worker thread then blocks on an event while message boxes on the
 * game's queue let the player pick a new device, overwrite, or give up saving. The dialog
 * callbacks set shared flags and signal the event so the worker retries or moves on.
 * storageSelectionCompleted receives the result of a device selection started from those dialogs.
 */
using GameLib.IO;
using GameLib.Animation;
using GameLib.GamePad;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using GameLib.Scene;
using GameLib.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Microsoft.Xna.Framework.GamerServices;

using System.Xml.Serialization;

namespace GameLib.IO
{
    public class SaveWorker
    {
        public enum StorageType { GAME, PLAYER }

        GameBase mMyGame;
        /// <summary>
        /// Pending clients. Enqueue and dequeue lock on the queue object itself.
        /// </summary>
        Queue<SavedDataBase> mSaveClients;
        /// <summary>
        /// Auto-reset, so a Set that arrives while the worker is busy stays signaled and the next
        /// WaitOne returns at once instead of missing the new client.
        /// </summary>
        AutoResetEvent mNewClientWaiting;

        SavedDataBase mCurrentSaveClient;
        /// <summary>
        /// Signaled by the dialog callbacks and storageSelectionCompleted to wake a worker blocked
        /// after a failed save. The retry loop then re-checks mCurrentSaveClient, which dialog 2
        /// sets to null to end the loop.
        /// </summary>
        AutoResetEvent mRetryCurrentSave;
        /// <summary>
        /// Passed to saveData on every attempt. It is true at the start of each client, false after
        /// a device is chosen, and true again when dialog 4 is accepted.
        /// </summary>
        bool mOverwriteMismatchedGuidInCurrentSave;
        /// <summary>
        /// Set on the current client's first disconnect, so device-selection preparation runs only
        /// once. A later success then shows dialog 5 and completes the selection.
        /// </summary>
        bool mCurrentSaveGoesToNewDevice;

        bool mExitGameAfterSaveComplete;
        bool mAbortImmediately;

        /// <summary>
        /// Started and stopped through startStopwatch and stopStopwatch, and reset when the player
        /// chooses to select a device. storageSelectionCompleted reads its elapsed time.
        /// </summary>
        Stopwatch mDeviceSelectionStopwatch;


        StorageDevice mStorageDevice;
        public StorageDevice StorageDevice 
        {
            get { return mStorageDevice; }
            set { mStorageDevice = value; }
        }

        public SaveWorker(GameBase myGame)
        {
            mMyGame = myGame;
            mSaveClients = new Queue<SavedDataBase>();
            mNewClientWaiting = new AutoResetEvent(false);
            mRetryCurrentSave = new AutoResetEvent(false);
            mDeviceSelectionStopwatch = new Stopwatch();

            // The constructor starts the worker thread, so saving begins as soon as clients are
            // added. The thread sets its processor affinity before entering the loop.
            new Thread(new ThreadStart(() =>
            {
                Thread.CurrentThread.SetProcessorAffinity(4);
                run();
            })).Start();
        }

        private void run()
        {
            while (!mAbortImmediately)
            {
                lock (mSaveClients)
                {
                    if (mSaveClients.Count > 0)
                        mCurrentSaveClient = mSaveClients.Dequeue();
                }

                // With nothing queued, a pending exit request ends the game and the thread.
                // Otherwise the thread sleeps until addSaveClient, exitGameAfterSaveComplete or
                // abortImmediately signals.
                if (mCurrentSaveClient == null)
                { if (mExitGameAfterSaveComplete) { mMyGame.Exit(); return; } mNewClientWaiting.WaitOne(); }
                else
                {
                    mOverwriteMismatchedGuidInCurrentSave = true;
                    mCurrentSaveGoesToNewDevice = false;
                    // Retries the same client until saveData returns or a dialog callback clears
                    // mCurrentSaveClient.
                    while (mCurrentSaveClient != null)
                    {
                        try
                        {
                            mCurrentSaveClient.saveData(mOverwriteMismatchedGuidInCurrentSave);
                            if (mCurrentSaveGoesToNewDevice)
                            {
                                showDialog5_SavedToNewDevice(mCurrentSaveClient.Type);
                                mMyGame.GameInitComponent.completeInGameStorageDeviceSelection();
                            }
                            // Clearing the client ends the retry loop and lets isSavingActive
                            // report false once the queue is empty.
                            mCurrentSaveClient = null;
                        }
                        catch (SavedDataBase.WrongGuidException)
                        {
                            showDialog4_OverwriteData();
                            // Blocks until a dialog callback or storageSelectionCompleted signals,
                            // and then saves the same client again.
                            mRetryCurrentSave.WaitOne();
                        }
                        catch (StorageDeviceNotConnectedException)
                        {
                            // Only the first disconnect for this client prepares in-game device
                            // selection; later ones only show dialog 1 again.
                            if (!mCurrentSaveGoesToNewDevice)
                            {
                                mCurrentSaveGoesToNewDevice = true;
                                mMyGame.GameInitComponent.prepareForInGameStorageDeviceSelection();
                            }
                            showDialog1_StorageDeviceDisconnected();
                            mRetryCurrentSave.WaitOne();
                        }
                    }
                }
            }
        }

        public void addSaveClient(SavedDataBase client)
        {
            lock (mSaveClients)
            {
                mSaveClients.Enqueue(client);
            }
            // Set after the lock is released. The auto-reset event wakes an idle worker, or stays
            // signaled if the worker is busy.
            mNewClientWaiting.Set();
        }

        public Boolean isSavingActive()
        {
             lock (mSaveClients)
             {
                 // True while a client is being saved or retried, including while the worker waits
                 // on a dialog.
                 return (mCurrentSaveClient != null || mSaveClients.Count > 0);
             }
        }

        public void storageSelectionCompleted(bool deviceWasSelected)
        {
            // A cancelled selection goes back to dialog 1, which offers to select again or to
            // continue without saving.
            if (!deviceWasSelected)
            {
                showDialog1_StorageDeviceDisconnected();
                return;
            }

            // A selection that finishes within 300 ms of stopwatch time goes to dialog 3 instead
            // of retrying at once.
            if (mDeviceSelectionStopwatch.ElapsedMilliseconds < 300)
            {
                showDialog3_UseSoleDevice();
                return;
            }

            if (deviceWasSelected)
            {
                // Retries on the chosen device with the overwrite flag off.
                mOverwriteMismatchedGuidInCurrentSave = false;
                mRetryCurrentSave.Set();
            }
        }

        public void exitGameAfterSaveComplete()
        {
            // The exit happens only when the worker next finds the queue empty, so clients already
            // queued are saved first.
            mExitGameAfterSaveComplete = true;
            mNewClientWaiting.Set();
        }

        public void abortImmediately()
        {
            // Checked only at the top of the outer loop. The signal wakes an idle worker so it
            // sees the flag and returns.
            mAbortImmediately = true;
            mNewClientWaiting.Set();
        }

        public void startStopwatch()
        {
            mDeviceSelectionStopwatch.Start();
        }

        public void stopStopwatch()
        {
            mDeviceSelectionStopwatch.Stop();
        }


        // Dialog 1
        private void showDialog1_StorageDeviceDisconnected()
        {
            mMyGame.MessageBoxQueue.addMessage(
                  mMyGame.getResourceText("saveWorker_dialog1_title_deviceDisconnected"),
                  mMyGame.getResourceText("saveWorker_dialog1_msg_deviceDisconnected"),
                  new string[] {
                      mMyGame.getResourceText("saveWorker_dialog1_choice_1"),
                      mMyGame.getResourceText("saveWorker_dialog1_choice_2")
                  }, 0, MessageBoxQueue.Icon.RED_X,
                  result =>
                  {
                      if (result.IsCompleted)
                      {
                          int? selectedItem = Guide.EndShowMessageBox(result);
                          // The first choice restarts the stopwatch and opens device selection. A
                          // null result or the second choice moves on to dialog 2.
                          if (selectedItem != null && selectedItem == 0)
                          {
                              mDeviceSelectionStopwatch.Reset();
                              mMyGame.GameInitComponent.performInGameStorageDeviceSelection();
                          }
                          else
                              showDialog2_ReallyQuitGame();
                      }
                  }, null);
        }

        // Dialog 2
        private void showDialog2_ReallyQuitGame()
        {
            mMyGame.MessageBoxQueue.addMessage(
                  mMyGame.getResourceText("saveWorker_dialog2_title_reallyPlayWithoutSaving"),
                  mMyGame.getResourceText("saveWorker_dialog2_msg_reallyPlayWithoutSaving"),
                  new string[] {
                      mMyGame.getResourceText("saveWorker_dialog2_choice_1"),
                      mMyGame.getResourceText("saveWorker_dialog2_choice_2")
                  }, 1, MessageBoxQueue.Icon.QUESTION,
                  result =>
                  {
                      if (result.IsCompleted)
                      {
                          int? selectedItem = Guide.EndShowMessageBox(result);
                          if (selectedItem != null && selectedItem == 0)
                          {
                              // Gives up on saving: pending clients and the device are dropped.
                              // The retry signal then wakes the worker, whose loop ends because
                              // the current client is null.
                              mSaveClients.Clear();
                              mCurrentSaveClient = null;
                              mStorageDevice = null;
                              mMyGame.GameInitComponent.completeInGameStorageDeviceSelection();
                              mMyGame.GameInitComponent.resetPlayerDisplay();
                              mRetryCurrentSave.Set();
                          }
                          else
                              showDialog1_StorageDeviceDisconnected();
                      }
                  }, null);
        }

        // Dialog 3
        private void showDialog3_UseSoleDevice()
        {
            mMyGame.MessageBoxQueue.addMessage(
                  mMyGame.getResourceText("saveWorker_dialog3_title_useSoleDevice"),
                  mMyGame.getResourceText("saveWorker_dialog3_msg_useSoleDevice"),
                  new string[] {
                      mMyGame.getResourceText("saveWorker_dialog3_choice_1"),
                      mMyGame.getResourceText("saveWorker_dialog3_choice_2")
                  }, 1, MessageBoxQueue.Icon.QUESTION,
                  result =>
                  {
                      if (result.IsCompleted)
                      {
                          int? selectedItem = Guide.EndShowMessageBox(result);
                          if (selectedItem != null && selectedItem == 0)
                          {
                              // Accepting retries with the overwrite flag off; any other answer
                              // returns to dialog 1.
                              mOverwriteMismatchedGuidInCurrentSave = false;
                              mRetryCurrentSave.Set();
                          }
                          else
                              showDialog1_StorageDeviceDisconnected();
                      }
                  }, null);
        }

        // Dialog 4
        private void showDialog4_OverwriteData()
        {
            mMyGame.MessageBoxQueue.addMessage(
                  mMyGame.getResourceText("saveWorker_dialog4_title_overwrite"),
                  String.Format(mMyGame.getResourceText("saveWorker_dialog4_msg_overwrite"), mMyGame.GameName),
                  new string[] {
                      mMyGame.getResourceText("saveWorker_dialog4_choice_1"),
                      mMyGame.getResourceText("saveWorker_dialog4_choice_2")
                  }, 1, MessageBoxQueue.Icon.QUESTION,
                  result =>
                  {
                      if (result.IsCompleted)
                      {
                          int? selectedItem = Guide.EndShowMessageBox(result);
                          if (selectedItem != null && selectedItem == 0)
                          {
                              // Accepting retries the same client with the overwrite flag on; any
                              // other answer returns to dialog 1.
                              mOverwriteMismatchedGuidInCurrentSave = true;
                              mRetryCurrentSave.Set();
                          }
                          else
                              showDialog1_StorageDeviceDisconnected();
                      }
                  }, null);
        }

        // Dialog 5
        private void showDialog5_SavedToNewDevice(StorageType type)
        {
            // For information only: it has one choice and no callback, so the worker does not wait
            // on it.
            mMyGame.MessageBoxQueue.addMessage(
                  mMyGame.getResourceText("saveWorker_dialog5_title_saveComplete"),
                  mMyGame.getResourceText("saveWorker_dialog5_msg_saveComplete"),
                  new string[] {
                      mMyGame.getResourceText("saveWorker_dialog5_choice_1"),
                  }, 0, MessageBoxQueue.Icon.EXCLAMATION, null, null);
        }


    } //end class SaveWorker
} //end namespace
