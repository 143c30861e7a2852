/*
 * Declares a parameterless stop callback and an interface for objects that write and read state
 * through network packets.
 */
using Microsoft.Xna.Framework.Net;

namespace GameLib.Net
{
    public delegate void AfterStopDelegate();

    public interface IOnlineSyncTarget
    {
        void startSynchronization();
        void endSynchronization();
        void prepareForSending();
        void prepareForReceiving();
        bool writeTransferRecord(PacketWriter writer);
        bool readTransferRecord(PacketReader reader);
    }
}
