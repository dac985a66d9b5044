// Stands in for the DeviceOrientation Forms plugin (Xam.Plugin.DeviceOrientation): the orientation read from the
// display rotation of the phone, and the change message the activity sends from OnConfigurationChanged.
using Android.Content;
using Android.Views;
using DeviceOrientation.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace DeviceOrientation.Forms.Plugin.Abstractions
{
    public enum DeviceOrientations { Undefined, Landscape, Portrait }

    public interface IDeviceOrientation
    {
        DeviceOrientations GetOrientation();
    }

    public class DeviceOrientationChangeMessage
    {
        public static string MessageId = "DeviceOrientationChangeMessage";
        public DeviceOrientations Orientation { get; set; }
    }
}

namespace DeviceOrientation.Forms.Plugin.Droid
{
    public class DeviceOrientationImplementation : IDeviceOrientation
    {
        public static void Init() { }

        /// <summary>To call from Activity.OnConfigurationChanged: sends DeviceOrientationChangeMessage.</summary>
        public static void NotifyOrientationChange(Android.Content.Res.Configuration newConfig)
        {
            var orientation = newConfig.Orientation == Android.Content.Res.Orientation.Landscape ? DeviceOrientations.Landscape : DeviceOrientations.Portrait;
            MessagingCenter.Send(new DeviceOrientationChangeMessage { Orientation = orientation }, DeviceOrientationChangeMessage.MessageId);
        }

        /// <summary>Rotation0/180 of the default display: portrait, else landscape.</summary>
        public DeviceOrientations GetOrientation()
        {
            var windowManager = (IWindowManager)Android.App.Application.Context.GetSystemService(Context.WindowService);
            var rotation = windowManager.DefaultDisplay.Rotation;
            return rotation == SurfaceOrientation.Rotation0 || rotation == SurfaceOrientation.Rotation180 ? DeviceOrientations.Portrait : DeviceOrientations.Landscape;
        }
    }
}
