using Android.App;

namespace XamarinLibrary.Droid
{
    /// <summary>
    /// The activity the platform services of this library work through (window, toasts, intents).
    /// Init must run in the activity's OnCreate before any service is used.
    /// </summary>
    public static class CurrentActivity
    {
        public static Activity Activity { get; private set; }

        public static void Init(Activity activity)
        {
            Activity = activity;
        }
    }
}
