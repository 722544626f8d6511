// Working replacement for Microsoft.Xna.Framework.Storage, which exists only on the Xbox 360.
// The one storage device is a folder, SavedGames beside the game or the folder that the setting
// ERS_SAVED_GAMES names, and each container is a folder inside it, so save files are really
// written and read.
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The device that holds the game's containers.
    /// </summary>
    public sealed class StorageDevice
    {
        private readonly string root;

        private StorageDevice(string root)
        {
            this.root = root;
        }

        /// <summary>
        /// The folder is always there once chosen.
        /// </summary>
        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Bytes free on the drive that holds the folder.
        /// </summary>
        public long FreeSpace
        {
            get { return new DriveInfo(Path.GetFullPath(root)).AvailableFreeSpace; }
        }

        /// <summary>
        /// There is no device to choose from, so the selector picks the one folder at once.
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            string root = Environment.GetEnvironmentVariable("ERS_SAVED_GAMES")
                ?? Path.Combine(AppContext.BaseDirectory, "SavedGames");
            Directory.CreateDirectory(root);
            return StandInResult.Complete(new StorageDevice(root), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((StandInResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return StandInResult.Complete(new StorageContainer(Path.Combine(root, displayName)), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((StandInResult)result).Value;
        }
    }

    /// <summary>
    /// A folder of save files.
    /// </summary>
    public sealed class StorageContainer : IDisposable
    {
        private readonly string path;

        internal StorageContainer(string path)
        {
            this.path = path;
            Directory.CreateDirectory(path);
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(path, file));
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(Path.Combine(path, file), fileMode);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(path, file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(path, file));
        }

        public void Dispose()
        {
        }
    }
}
