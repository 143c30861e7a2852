using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace GameLib.Net
{
    /// <summary>
    /// Exchanges a sync target's data with the other players online. While started for a player it
    /// finds a network session of its version (or creates one), sends the target's records to every
    /// peer that joins and again after each new local entry, and merges what the peers send. The
    /// transfer runs on a worker thread, since writing a record may wait for each foreign entry it
    /// skips; the session is driven from Update on the game thread.
    /// </summary>
    public class OnlineDataSyncManager : GameComponent
    {
        public enum Mode { NONE, HOST, CLIENT }

        public enum State { STOPPED, FINDING_SESSION, IN_SESSION, STOPPING }

        private const int MAX_GAMERS = 31;
        private const int VERSION_PROPERTY = 0;

        private readonly int mVersion;
        private WorkerThread mWorker;
        private readonly PacketWriter mPacketWriter = new PacketWriter();
        private readonly PacketReader mPacketReader = new PacketReader();
        private Mode mMode = Mode.NONE;
        private State mState = State.STOPPED;
        private SignedInGamer mPlayer;
        private IOnlineSyncTarget mTarget;
        private NetworkSession mSession;
        private AfterStopDelegate mAfterStop;
        private volatile bool mSendRequested;
        private volatile bool mRoundRunning;

        public OnlineDataSyncManager(int version, Game game)
            : base(game)
        {
            mVersion = version;
            // The worker's thread would keep the process alive after the game has ended.
            game.Exiting += delegate(object sender, ExitingEventArgs args)
            {
                exitWorker();
            };
        }

        public int MyVersion
        {
            get { return mVersion; }
        }

        public Mode MyMode
        {
            get { return mMode; }
        }

        public State MyState
        {
            get { return mState; }
        }

        /// <summary>
        /// Starts exchanging the target's data for the player; a running exchange is left as it is.
        /// </summary>
        public void start(SignedInGamer player, IOnlineSyncTarget target)
        {
            if (mState == State.FINDING_SESSION || mState == State.IN_SESSION)
            {
                return;
            }
            mPlayer = player;
            mTarget = target;
            if (mWorker == null)
            {
                mWorker = new WorkerThread(5);
            }
            mSendRequested = true;
            mState = State.FINDING_SESSION;
        }

        /// <summary>
        /// Leaves the session once a running transfer has ended, then calls afterStop (when given).
        /// When nothing runs, afterStop is called at once.
        /// </summary>
        public void stop(AfterStopDelegate afterStop)
        {
            if (mState == State.STOPPED)
            {
                if (afterStop != null)
                {
                    afterStop();
                }
                return;
            }
            mAfterStop += afterStop;
            mState = State.STOPPING;
        }

        /// <summary>
        /// The target has a new local entry: it is sent to the peers with the next transfer.
        /// </summary>
        public void notifyAboutNewLocalEntry()
        {
            mSendRequested = true;
        }

        public override void Update(GameTime gameTime)
        {
            switch (mState)
            {
                case State.FINDING_SESSION:
                    joinOrCreateSession();
                    break;

                case State.IN_SESSION:
                    mSession.Update();
                    if (!mRoundRunning && (mSendRequested || mSession.LocalGamer.IsDataAvailable))
                    {
                        mRoundRunning = true;
                        mWorker.startWork(transferRound, null);
                    }
                    break;

                case State.STOPPING:
                    if (!mRoundRunning)
                    {
                        leaveSession();
                    }
                    break;
            }
            base.Update(gameTime);
        }

        private void joinOrCreateSession()
        {
            NetworkSessionProperties properties = new NetworkSessionProperties();
            properties[VERSION_PROPERTY] = mVersion;
            try
            {
                using (AvailableNetworkSessionCollection found = NetworkSession.Find(NetworkSessionType.PlayerMatch, properties))
                {
                    foreach (AvailableNetworkSession available in found)
                    {
                        if (available.OpenPublicGamerSlots > 0)
                        {
                            mSession = NetworkSession.Join(available, mPlayer);
                            mMode = Mode.CLIENT;
                            break;
                        }
                    }
                }
                if (mSession == null)
                {
                    mSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, mPlayer, MAX_GAMERS, properties);
                    mMode = Mode.HOST;
                }
            }
            catch (InvalidOperationException)
            {
                // The session went away between finding and joining: the next frame tries again.
                return;
            }
            mSession.GamerJoined += delegate(object sender, GamerJoinedEventArgs args)
            {
                // Each peer that joins gets all local records.
                if (args.Gamer != mSession.LocalGamer)
                {
                    mSendRequested = true;
                }
            };
            mState = State.IN_SESSION;
        }

        /// <summary>
        /// One transfer round on the worker thread: the local records go to all peers, then every
        /// received packet is merged into the target.
        /// </summary>
        private void transferRound(object arg)
        {
            try
            {
                LocalNetworkGamer localGamer = mSession.LocalGamer;
                mTarget.startSynchronization();
                if (mSendRequested && mSession.AllGamers.Count > 1)
                {
                    mSendRequested = false;
                    mTarget.prepareForSending();
                    while (!mTarget.writeTransferRecord(mPacketWriter))
                    {
                    }
                    localGamer.SendData(mPacketWriter, SendDataOptions.ReliableInOrder);
                }
                while (localGamer.IsDataAvailable)
                {
                    NetworkGamer sender;
                    localGamer.ReceiveData(mPacketReader, out sender);
                    mTarget.prepareForReceiving();
                    try
                    {
                        while (!mTarget.readTransferRecord(mPacketReader))
                        {
                        }
                    }
                    catch (EndOfStreamException)
                    {
                        // A packet that ends before its container end is dropped from there on.
                    }
                }
                mTarget.endSynchronization();
            }
            finally
            {
                mRoundRunning = false;
            }
        }

        /// <summary>
        /// A manager disposed with its game leaves the session without waiting for a transfer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (mSession != null)
            {
                mSession.Dispose();
                mSession = null;
            }
            exitWorker();
            mState = State.STOPPED;
            base.Dispose(disposing);
        }

        private void exitWorker()
        {
            if (mWorker != null)
            {
                mWorker.exit();
                mWorker = null;
            }
        }

        private void leaveSession()
        {
            if (mSession != null)
            {
                mSession.Dispose();
                mSession = null;
            }
            exitWorker();
            mMode = Mode.NONE;
            mState = State.STOPPED;
            AfterStopDelegate afterStop = mAfterStop;
            mAfterStop = null;
            if (afterStop != null)
            {
                afterStop();
            }
        }
    }
}
