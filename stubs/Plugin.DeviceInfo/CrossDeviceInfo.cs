// Stands in for Plugin.DeviceInfo (CrossDeviceInfo): the headless phone's Android id, model and OS version
// (Headless.DeviceId, Headless.Model, Headless.OsVersion).
using Plugin.DeviceInfo.Abstractions;
using Xamarin.Forms.Platform.Android;

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string Id { get; }
        string Model { get; }
        string Version { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static partial class CrossDeviceInfo
    {
        public static bool IsSupported => true;
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();
    }

    internal sealed class DeviceInfoImplementation : IDeviceInfo
    {
        public string Id => Headless.DeviceId;
        public string Model => Android.OS.Build.Model;
        public string Version => Android.OS.Build.VERSION.Release;
    }
}
