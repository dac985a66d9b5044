using System.IO;
using XamarinLibrary.Dependency;

namespace XamarinLibrary.Droid.Dependency
{
    public class DroidManagerFileSystem : IManagerFileSystem
    {
        /// <summary>
        /// The app's private files folder; nothing else can read it and it goes with the app.
        /// </summary>
        public string LocalStoragePath => CurrentActivity.Activity.FilesDir.AbsolutePath;

        /// <summary>
        /// An empty ".nomedia" file keeps the gallery from listing the pictures in the folder.
        /// </summary>
        public void NoMedia(string folderPath)
        {
            var fileName = Path.Combine(folderPath, ".nomedia");
            if (!File.Exists(fileName))
                File.Create(fileName).Dispose();
        }
    }
}
