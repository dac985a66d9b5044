/*
 * Changes switches on the Settings page through Toggle and checks their effect in the running
 * activity. The first effect is the window's keep-screen-on flag. The second is whether the volume
 * keys send zoom calls to the map's JavaScript, which show in the screen dump as js lines.
 */
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J9 Settings: each switch is saved and acts where the app reads it.</summary>
    [Collection("app")]
    public class SettingsSwitchTests
    {
        private readonly AppFixture app;
        public SettingsSwitchTests(AppFixture app) => this.app = app;

        /// <summary>
        /// Opens Settings from the menu, taps each named switch in the order given, then goes Back.
        /// </summary>
        private static void Toggle(DeviceStandIn.Phone phone, params string[] switches)
        {
            phone.Menu();
            phone.Tap("SETTINGS");
            foreach (var name in switches)
                phone.Tap(name);
            phone.Back();
        }

        [Fact]
        public void ScreenOnActsAtOnceAndVolumeKeysZoomOnlyWhenOn()
        {
            var phone = app.LaunchDemo();
            // Reads the current window's flags on the Headless thread and tests only the
            // KeepScreenOn bit.
            bool KeepsScreenOn() => Headless.Run(() => (Headless.CurrentActivity.Window.Attributes.Flags & WindowManagerFlags.KeepScreenOn) != 0);
            Toggle(phone, "Keep screen on");
            Assert.True(KeepsScreenOn());

            phone.Tap("ic_org_cars");
            Headless.PressKey(Keycode.VolumeUp);
            Headless.PressKey(Keycode.VolumeDown);
            // Up then Down must log mapZoomIn before mapZoomOut on consecutive lines; removing
            // "\r" lets the two-line match work whatever the line endings.
            Assert.Contains("js: mapZoomIn()\n    js: mapZoomOut()", phone.Screen().Replace("\r", ""));
            phone.Back();

            // One visit turns volume zoom off and turns Keep screen on back off.
            Toggle(phone, "Zoom the map with the volume buttons", "Keep screen on");
            Assert.False(KeepsScreenOn());
            phone.Tap("ic_org_cars");
            Headless.PressKey(Keycode.VolumeUp);
            Assert.DoesNotContain("mapZoomIn", phone.Screen());
        }
    }
}
