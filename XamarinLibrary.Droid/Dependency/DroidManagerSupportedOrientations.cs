using Android.Content.PM;
using XamarinLibrary.Dependency;

namespace XamarinLibrary.Droid.Dependency
{
    /// <summary>
    /// Disabling orientations locks the activity in portrait; enabling them lets the sensor and
    /// the user's rotation setting decide again.
    /// </summary>
    public class DroidManagerSupportedOrientations : IManagerSupportedOrientations
    {
        public void DisableAllOrientation(bool disable)
        {
            CurrentActivity.Activity.RequestedOrientation = disable ? ScreenOrientation.Portrait : ScreenOrientation.Unspecified;
        }
    }
}
