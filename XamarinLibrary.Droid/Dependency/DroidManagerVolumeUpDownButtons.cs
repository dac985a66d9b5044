using System;
using Android.Views;
using XamarinLibrary.Dependency;

namespace XamarinLibrary.Droid.Dependency
{
    /// <summary>
    /// The activity hands its key events to OnKeyEvent; volume keys go to the subscribers
    /// instead of changing the volume while anyone is subscribed.
    /// </summary>
    public class DroidManagerVolumeUpDownButtons : IManagerVolumeUpDownButtons
    {
        private static event EventHandler<VolumeUpDownEventArgs> VolumeUpDown;

        public void SubscribeVolumeUpDownButtons(EventHandler<VolumeUpDownEventArgs> handler)
        {
            VolumeUpDown += handler;
        }

        public void UnsubscribeVolumeUpDownButtons(EventHandler<VolumeUpDownEventArgs> handler)
        {
            VolumeUpDown -= handler;
        }

        /// <summary>
        /// Called from Activity.DispatchKeyEvent; true when the key was used here.
        /// </summary>
        public static bool OnKeyEvent(KeyEvent e)
        {
            var handler = VolumeUpDown;
            if (handler == null)
                return false;

            TypeVolumeButton type;
            switch (e.KeyCode)
            {
                case Keycode.VolumeUp:
                    type = TypeVolumeButton.Up;
                    break;
                case Keycode.VolumeDown:
                    type = TypeVolumeButton.Down;
                    break;
                default:
                    return false;
            }

            handler(null, new VolumeUpDownEventArgs(type, e.Action == KeyEventActions.Down));
            return true;
        }
    }
}
