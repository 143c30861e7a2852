// Stand-in for the console's storage (Microsoft.Xna.Framework.Storage), which no package serves:
// one device, always connected unless a test disconnects it; a container is a folder under the
// user's local application data (RootDirectory, which a test may point elsewhere), with real file I/O.
using System;
using System.IO;
using System.Reflection;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDeviceNotConnectedException : Exception
    {
        public StorageDeviceNotConnectedException() : base("The storage device is not connected.") { }
    }

    public class StorageDevice
    {
        public static readonly StorageDevice Default = new StorageDevice();

        public static string RootDirectory { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            "SavedGames", (Assembly.GetEntryAssembly() ?? typeof(StorageDevice).Assembly).GetName().Name);

        /// <summary>Connected unless a test's own call unplugs it.</summary>
        public bool IsConnected { get; set; } = true;

        public StorageContainer OpenContainer(string titleName)
        {
            if (!IsConnected)
                throw new StorageDeviceNotConnectedException();
            string path = Path.Combine(RootDirectory, titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path) { Path = path; }

        public string Path { get; private set; }

        public void Dispose() { }
    }
}
