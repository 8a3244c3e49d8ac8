// Stand-in for the EasyStorage save-device library: the members the game calls, over real files.
// Files go to <local application data>/OrbitronRevolution/<container>, or to $ORBITRON_SAVE_DIR/<container>.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public enum Language
    {
        English,
    }

    public enum SaveDeviceEventResponse
    {
        Force,
    }

    public static class EasyStorageSettings
    {
        /// <summary>
        /// Ignores the languages, while EasyStorage uses them to choose the language of its storage
        /// prompts and messages.
        /// </summary>
        public static void SetSupportedLanguages(params Language[] languages)
        {
        }
    }

    public delegate void FileAction(Stream stream);

    public class FileActionCompletedEventArgs : EventArgs
    {
    }

    public delegate void SaveCompletedEventHandler(object sender, FileActionCompletedEventArgs args);

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    public interface IAsyncSaveDevice
    {
        bool IsReady { get; }
        bool IsBusy { get; }
        event SaveCompletedEventHandler SaveCompleted;
        void SaveAsync(string containerName, string fileName, FileAction saveAction);
        void Save(string containerName, string fileName, FileAction saveAction);
        void Load(string containerName, string fileName, FileAction loadAction);
        bool FileExists(string containerName, string fileName);
        void Delete(string containerName, string fileName);
    }

    //------------------------------------------------------------------------------
    // PlayerSaveDevice: ready as soon as a device is asked for (no prompt); every
    // action runs to its end before the call returns, so it is never busy.
    //------------------------------------------------------------------------------
    public class PlayerSaveDevice : IGameComponent, IAsyncSaveDevice
    {
        private bool mIsReady;

        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
        public event SaveCompletedEventHandler SaveCompleted;

        /// <summary>
        /// Ignores the player index, while EasyStorage uses it to tie the storage device prompt to
        /// that player.
        /// </summary>
        public PlayerSaveDevice(PlayerIndex player)
        {
        }

        public bool IsReady { get { return mIsReady; } }
        public bool IsBusy { get { return false; } }

        public void Initialize()
        {
        }

        public void PromptForDevice()
        {
            mIsReady = true;
        }

        public void SaveAsync(string containerName, string fileName, FileAction saveAction)
        {
            Save(containerName, fileName, saveAction);
            if (SaveCompleted != null)
            {
                SaveCompleted(this, new FileActionCompletedEventArgs());
            }
        }

        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            string path = GetPath(containerName, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                saveAction(stream);
            }
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = new FileStream(GetPath(containerName, fileName), FileMode.Open, FileAccess.Read))
            {
                loadAction(stream);
            }
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(GetPath(containerName, fileName));
        }

        public void Delete(string containerName, string fileName)
        {
            File.Delete(GetPath(containerName, fileName));
        }

        private static string GetPath(string containerName, string fileName)
        {
            string base_dir = Environment.GetEnvironmentVariable("ORBITRON_SAVE_DIR");
            if (string.IsNullOrEmpty(base_dir))
            {
                base_dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "OrbitronRevolution");
            }
            return Path.Combine(base_dir, containerName, fileName);
        }
    }
}
