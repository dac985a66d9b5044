namespace XamarinLibrary.Dependency
{
    public interface IManagerToast
    {
        /// <summary>Shows a short message at the bottom of the screen.</summary>
        void Toast(string message);
    }
}
