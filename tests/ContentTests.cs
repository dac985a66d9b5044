using System.IO;
using System.Linq;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J13: the car and status icon packs are fetched at sign-in, kept in the app's storage and shown by the rows.</summary>
    [Collection("app")]
    public class ContentTests
    {
        private readonly AppFixture app;
        public ContentTests(AppFixture app) => this.app = app;

        private int Gets(string file) => app.Server.State.Requests.Count(r => r == "GET /Content/" + file);

        [Fact]
        public void SignInFetchesThePacksOnceAndTheDetailsShowThem()
        {
            int cars = Gets("icons-cars.zip"), statuses = Gets("icons-statuses.zip");
            var phone = app.LaunchDemo("Trucks", "GAZelle");
            Assert.Equal((cars + 1, statuses + 1), (Gets("icons-cars.zip"), Gets("icons-statuses.zip")));
            var packs = Path.Combine(Headless.DataDir, "AutoGRAPHMobile", "__m_demo-server_example");
            Assert.True(File.Exists(Path.Combine(packs, "icons-cars", "02.png")));
            Assert.True(File.Exists(Path.Combine(packs, "icons-statuses", "StatusIcons", "Trips.png")));
            // Pictures from the packs are files; the built-in ones are resources the screen names not.
            Assert.Contains("(img 02.png)", phone.Screen());
            Assert.Contains("[Trips.png]", phone.Screen());

            app.SignOut();
            phone.Tap("DEMO");
            Assert.True(phone.WaitFor("Northern Logistics", AppFixture.Wait), phone.Screen());
            Assert.Equal((cars + 1, statuses + 1), (Gets("icons-cars.zip"), Gets("icons-statuses.zip")));
        }
    }
}
