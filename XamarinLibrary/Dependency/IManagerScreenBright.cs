namespace XamarinLibrary.Dependency
{
    public interface IManagerScreenBright
    {
        /// <summary>
        /// true lets the screen dim and sleep as usual; false keeps it on while the app is shown.
        /// </summary>
        void SleepScreen(bool isSleep);
    }
}
