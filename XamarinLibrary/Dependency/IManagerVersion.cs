namespace XamarinLibrary.Dependency
{
    public interface IManagerVersion
    {
        /// <summary>
        /// The installed app's version name, such as "3.1.2" (System.Version can parse it).
        /// </summary>
        string Version { get; }
    }
}
