/*
 * Shows text as a long Android toast on CurrentActivity's activity, so Init must run first.
 */
using Android.Widget;
using XamarinLibrary.Dependency;

namespace XamarinLibrary.Droid.Dependency
{
    public class DroidManagerToast : IManagerToast
    {
        public void Toast(string text)
        {
            Android.Widget.Toast.MakeText(CurrentActivity.Activity, text, ToastLength.Long).Show();
        }
    }
}
