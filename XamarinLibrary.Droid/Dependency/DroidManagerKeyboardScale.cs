using Android.Views;
using XamarinLibrary.Dependency;

namespace XamarinLibrary.Droid.Dependency
{
    /// <summary>
    /// While on, the window is resized when the soft keyboard opens, so entries above it stay
    /// visible; off brings back panning.
    /// </summary>
    public class DroidManagerKeyboardScale : IManagerKeyboardScale
    {
        public void KeyboardScaleOn()
        {
            CurrentActivity.Activity.Window.SetSoftInputMode(SoftInput.AdjustResize);
        }

        public void KeyboardScaleOff()
        {
            CurrentActivity.Activity.Window.SetSoftInputMode(SoftInput.AdjustPan);
        }
    }
}
