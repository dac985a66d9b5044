namespace XamarinLibrary.Dependency
{
    public interface IManagerFileSystem
    {
        /// <summary>Folder where the app keeps downloaded content.</summary>
        string LocalStoragePath { get; }

        /// <summary>Keeps the media scanner out of folderPath (a ".nomedia" file in it).</summary>
        void NoMedia(string folderPath);
    }
}
