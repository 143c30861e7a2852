// Stand-in for the console's networking (Microsoft.Xna.Framework.Net), which no package serves.
// PacketWriter and PacketReader do real binary writing and reading. NetworkSession is a plain
// stand-in: its sessions are shared by all games in one process and packets travel in memory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    public enum SendDataOptions { None, Reliable, InOrder, ReliableInOrder }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        public int Length { get { return (int)BaseStream.Length; } }

        internal byte[] takeData()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        public int Length { get { return (int)BaseStream.Length; } }

        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        internal void fill(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }

    /// <summary>Eight integer slots that tell sessions apart, as the console's matchmaking does.</summary>
    public class NetworkSessionProperties
    {
        private readonly int?[] mValues = new int?[8];

        public int? this[int index]
        {
            get { return mValues[index]; }
            set { mValues[index] = value; }
        }

        internal bool matches(NetworkSessionProperties search)
        {
            for (int i = 0; i < mValues.Length; i++)
                if (search != null && search.mValues[i].HasValue && search.mValues[i] != mValues[i])
                    return false;
            return true;
        }
    }

    public class NetworkGamer
    {
        internal NetworkGamer(string gamertag, NetworkSession session)
        {
            Gamertag = gamertag;
            Session = session;
        }

        public string Gamertag { get; private set; }
        public NetworkSession Session { get; private set; }
        public bool IsLocal { get { return this is LocalNetworkGamer; } }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        private readonly Queue<KeyValuePair<NetworkGamer, byte[]>> mInbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(SignedInGamer gamer, NetworkSession session) : base(gamer.Gamertag, session) { }

        public bool IsDataAvailable
        {
            get { lock (mInbox) return mInbox.Count > 0; }
        }

        /// <summary>Sends the packet to every other gamer of the session.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            SendData(data, options, null);
        }

        /// <summary>Sends the packet to one gamer, or to every other gamer where recipient is null.</summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            // The options argument is ignored, so every packet arrives, in the order sent. The
            // bytes go straight into each target's inbox during this call, unlike XNA, where
            // packets are sent and received when NetworkSession.Update runs.
            byte[] bytes = data.takeData();
            foreach (NetworkGamer gamer in Session.AllGamers)
            {
                LocalNetworkGamer target = gamer as LocalNetworkGamer;
                if (gamer != this && target != null && (recipient == null || recipient == gamer))
                    lock (target.mInbox)
                        target.mInbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(this, bytes));
            }
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet;
            lock (mInbox)
                packet = mInbox.Dequeue();
            sender = packet.Key;
            data.fill(packet.Value);
            return packet.Value.Length;
        }
    }

    public class AvailableNetworkSession
    {
        internal AvailableNetworkSession(NetworkSession session) { Session = session; }

        internal NetworkSession Session { get; private set; }
        public NetworkSessionProperties SessionProperties { get { return Session.SessionProperties; } }
        public int OpenPublicGamerSlots { get { return Session.MaxGamers - Session.AllGamers.Count; } }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }

        public void Dispose() { }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        internal GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        internal GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    /// <summary>
    /// A session seen from one local gamer. All views of one session share its gamer list; joins and
    /// leaves reach each view as events on its next Update.
    /// </summary>
    public class NetworkSession : IDisposable
    {
        private class Shared
        {
            public NetworkSessionType Type;
            public int MaxGamers;
            public NetworkSessionProperties Properties;
            public readonly List<NetworkSession> Views = new List<NetworkSession>();
        }

        private static readonly List<Shared> sSessions = new List<Shared>();
        private readonly Shared mShared;
        private readonly LocalNetworkGamer mLocalGamer;
        private readonly Queue<EventArgs> mEvents = new Queue<EventArgs>();

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;

        private NetworkSession(Shared shared, SignedInGamer gamer)
        {
            mShared = shared;
            mLocalGamer = new LocalNetworkGamer(gamer, this);
            lock (sSessions)
            {
                foreach (NetworkSession other in shared.Views)
                {
                    other.mEvents.Enqueue(new GamerJoinedEventArgs(mLocalGamer));
                    mEvents.Enqueue(new GamerJoinedEventArgs(other.mLocalGamer));
                }
                mEvents.Enqueue(new GamerJoinedEventArgs(mLocalGamer));
                shared.Views.Add(this);
            }
        }

        public NetworkSessionType SessionType { get { return mShared.Type; } }
        public NetworkSessionProperties SessionProperties { get { return mShared.Properties; } }
        public int MaxGamers { get { return mShared.MaxGamers; } }
        public bool IsDisposed { get; private set; }
        public LocalNetworkGamer LocalGamer { get { return mLocalGamer; } }

        /// <summary>The local gamer of every view of this session, the own one included.</summary>
        public ReadOnlyCollection<NetworkGamer> AllGamers
        {
            get
            {
                lock (sSessions)
                    return mShared.Views.ConvertAll(v => (NetworkGamer)v.mLocalGamer).AsReadOnly();
            }
        }

        public static NetworkSession Create(NetworkSessionType sessionType, SignedInGamer localGamer, int maxGamers,
            NetworkSessionProperties sessionProperties)
        {
            Shared shared = new Shared { Type = sessionType, MaxGamers = maxGamers, Properties = sessionProperties ?? new NetworkSessionProperties() };
            lock (sSessions)
                sSessions.Add(shared);
            return new NetworkSession(shared, localGamer);
        }

        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, NetworkSessionProperties searchProperties)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            lock (sSessions)
                foreach (Shared shared in sSessions)
                    if (shared.Type == sessionType && shared.Views.Count > 0 && shared.Properties.matches(searchProperties))
                        found.Add(new AvailableNetworkSession(shared.Views[0]));
            return new AvailableNetworkSessionCollection(found);
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession, SignedInGamer localGamer)
        {
            Shared shared = availableSession.Session.mShared;
            // A full or ended session throws InvalidOperationException in this stub, unlike XNA,
            // which throws NetworkSessionJoinException.
            lock (sSessions)
                if (!sSessions.Contains(shared) || shared.Views.Count >= shared.MaxGamers)
                    throw new InvalidOperationException("The session is no longer available.");
            return new NetworkSession(shared, localGamer);
        }

        /// <summary>Raises the joins and leaves that happened since the last call.</summary>
        public void Update()
        {
            // This Update only raises queued GamerJoined and GamerLeft events. XNA's Update also
            // carries the packet traffic, which here has already been delivered by SendData.
            while (true)
            {
                EventArgs e;
                lock (sSessions)
                {
                    if (mEvents.Count == 0)
                        return;
                    e = mEvents.Dequeue();
                }
                if (e is GamerJoinedEventArgs joined && GamerJoined != null)
                    GamerJoined(this, joined);
                else if (e is GamerLeftEventArgs left && GamerLeft != null)
                    GamerLeft(this, left);
            }
        }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            lock (sSessions)
            {
                mShared.Views.Remove(this);
                foreach (NetworkSession other in mShared.Views)
                    other.mEvents.Enqueue(new GamerLeftEventArgs(mLocalGamer));
                if (mShared.Views.Count == 0)
                    sSessions.Remove(mShared);
            }
        }
    }
}
