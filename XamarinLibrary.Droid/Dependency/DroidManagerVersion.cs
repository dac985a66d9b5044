using XamarinLibrary.Dependency;

namespace XamarinLibrary.Droid.Dependency
{
    /// <summary>
    /// The app's versionName from its package info (the manifest's android:versionName).
    /// </summary>
    public class DroidManagerVersion : IManagerVersion
    {
        public string Version
        {
            get
            {
                var activity = CurrentActivity.Activity;
                return activity.PackageManager.GetPackageInfo(activity.PackageName, 0).VersionName;
            }
        }
    }
}
