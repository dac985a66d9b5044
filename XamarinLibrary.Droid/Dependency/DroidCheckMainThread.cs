using Android.OS;
using XamarinLibrary.Dependency;

namespace XamarinLibrary.Droid.Dependency
{
    public class DroidCheckMainThread : ICheckMainThread
    {
        /// <summary>
        /// The UI thread is the one that runs the main looper.
        /// </summary>
        public bool IsUIThread()
        {
            return Looper.MyLooper() == Looper.MainLooper;
        }
    }
}
