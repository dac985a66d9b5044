using System;

namespace XamarinLibrary.Dependency
{
    public enum TypeVolumeButton
    {
        Down,
        Up,
    }

    public class VolumeUpDownEventArgs : EventArgs
    {
        /// <summary>true when the key goes down, false when it comes up.</summary>
        public bool keyDownUp;
        public TypeVolumeButton typeVolumeButton;

        public VolumeUpDownEventArgs(TypeVolumeButton typeVolumeButton, bool keyDownUp)
        {
            this.typeVolumeButton = typeVolumeButton;
            this.keyDownUp = keyDownUp;
        }
    }

    /// <summary>
    /// While subscribed, the hardware volume keys go to the handler instead of changing the volume.
    /// </summary>
    public interface IManagerVolumeUpDownButtons
    {
        void SubscribeVolumeUpDownButtons(EventHandler<VolumeUpDownEventArgs> handler);
        void UnsubscribeVolumeUpDownButtons(EventHandler<VolumeUpDownEventArgs> handler);
    }
}
