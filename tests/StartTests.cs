/*
 * Simulates an upgrade. The app is started once from a copy of its folder whose manifest says
 * 3.0.0, then from the real 3.1.0 folder over the same stored data. The 3.1.0 release notes must
 * show on that start and not on the next one. The second test checks that a saved keep-screen-on
 * setting sets the window flag on a later start.
 */
using System.IO;
using System.Linq;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J1: the release notes after an upgrade, and the keep-screen-on setting applied at start.</summary>
    [Collection("app")]
    public class StartTests
    {
        private readonly AppFixture app;
        public StartTests(AppFixture app) => this.app = app;

        [Fact]
        public void StartAfterUpgradeShowsThatVersionsNotesThenSignIn()
        {
            // The installed 3.0.0 build: the same app folder with an older versionName in its manifest.
            var current = Headless.AppDir;
            // Only the manifest is rewritten. Resources and the app assembly are symbolic links,
            // so both starts run the same code and differ only in versionName.
            var old = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(old, "AndroidManifest.xml"),
                File.ReadAllText(Path.Combine(current, "AndroidManifest.xml")).Replace("versionName=\"3.1.0\"", "versionName=\"3.0.0\""));
            Directory.CreateSymbolicLink(Path.Combine(old, "Resources"), Path.Combine(current, "Resources"));
            File.CreateSymbolicLink(Path.Combine(old, "AutoGRAPHMobileDroid.dll"), Path.Combine(current, "AutoGRAPHMobileDroid.dll"));
            try
            {
                // Headless.AppDir is static state shared by all tests. It is restored in finally
                // so that later launches do not run from the temporary folder.
                Headless.AppDir = old;
                Assert.Contains("Version 3.0.0", app.Launch().Screen());
            }
            finally { Headless.AppDir = current; }

            // Not a fresh install, so the data stored by the 3.0.0 start makes this start an
            // upgrade.
            var phone = app.Launch(freshInstall: false);
            // The trimmed first line of the 3.1.0 notes file is enough to recognise the notes
            // page.
            var notes = File.ReadAllText(Path.Combine(current, "Assets/WhatsNew/Last/en_US/3_1_0.txt")).Split('\n')[0].Trim();
            Assert.Contains(notes, phone.Screen());
            phone.Back();
            Assert.True(phone.WaitFor("Version 3.1.0", AppFixture.Wait), phone.Screen());

            // A third start at the same version must not show the notes again.
            Assert.DoesNotContain(notes, app.Launch(freshInstall: false).Screen());
        }

        [Fact]
        public void KeepScreenOnIsAppliedAtStart()
        {
            var phone = app.Launch();
            bool KeepsScreenOn() => Headless.Run(() => (Headless.CurrentActivity.Window.Attributes.Flags & WindowManagerFlags.KeepScreenOn) != 0);
            Assert.False(KeepsScreenOn());

            phone.Tap("DEMO");
            Assert.True(phone.WaitFor("≡", AppFixture.Wait), phone.Screen());
            phone.Menu();
            phone.Tap("SETTINGS");
            phone.Tap("Keep screen on");
            Assert.Contains("Keep screen on | The screen does not turn off while the app is open (on)", phone.Screen());

            // The flag must be set on the restart from the stored setting alone, before any
            // settings page is opened.
            app.Launch(freshInstall: false);
            Assert.True(KeepsScreenOn());
        }
    }
}
