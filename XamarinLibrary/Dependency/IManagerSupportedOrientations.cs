namespace XamarinLibrary.Dependency
{
    public interface IManagerSupportedOrientations
    {
        /// <summary>true holds the screen in portrait; false lets it turn again.</summary>
        void DisableAllOrientation(bool disable);
    }
}
