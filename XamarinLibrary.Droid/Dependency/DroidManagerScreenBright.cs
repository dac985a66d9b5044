using Android.Views;
using XamarinLibrary.Dependency;

namespace XamarinLibrary.Droid.Dependency
{
    /// <summary>
    /// Keeps the screen on while the app is in front, through the window's KeepScreenOn flag.
    /// </summary>
    public class DroidManagerScreenBright : IManagerScreenBright
    {
        /// <summary>
        /// true lets the screen sleep as usual; false keeps it on.
        /// </summary>
        public void SleepScreen(bool sleep)
        {
            var window = CurrentActivity.Activity.Window;
            if (sleep)
                window.ClearFlags(WindowManagerFlags.KeepScreenOn);
            else
                window.AddFlags(WindowManagerFlags.KeepScreenOn);
        }
    }
}
