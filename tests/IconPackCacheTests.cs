/*
 * Checks when the car icon pack is downloaded again and what the rows show without it. Deleting
 * the saved pack folder between sessions makes the next sign-in send exactly one more GET for it.
 * A second stub server is built from the embedded data with only the status pack listed. With it,
 * the built-in car icons stay while the status icons still come from their pack.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using StubServer;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J13: when a pack is fetched again, and what the rows show without one.</summary>
    [Collection("app")]
    public class IconPackCacheTests
    {
        private readonly AppFixture app;
        public IconPackCacheTests(AppFixture app) => this.app = app;

        [Fact]
        public void DeletedPackFolderIsFetchedAgain()
        {
            var phone = app.LaunchDemo();
            app.SignOut();
            // The true argument deletes the folder together with its files.
            Directory.Delete(Path.Combine(Headless.DataDir, "AutoGRAPHMobile", "__m_demo-server_example", "icons-cars"), true);
            int gets = app.Server.State.Requests.Count(r => r == "GET /Content/icons-cars.zip");
            phone.Tap("DEMO");
            Assert.True(phone.WaitFor("Northern Logistics", AppFixture.Wait), phone.Screen());
            Assert.Equal(gets + 1, app.Server.State.Requests.Count(r => r == "GET /Content/icons-cars.zip"));
        }

        [Fact]
        public void ServerWithoutTheCarPackLeavesTheBuiltInCarIcons()
        {
            var data = JsonNode.Parse(typeof(ServerHost).Assembly.GetManifestResourceStream("StubServer.data.json"));
            data["Packs"] = new JsonArray("icons-statuses.zip");
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "data.json");
            File.WriteAllText(file, data.ToJsonString());
            // Port 0 lets the system pick a free port, and the real address comes back in
            // server.Url.
            var server = ServerHost.Start("http://127.0.0.1:0", dataFile: file);
            try
            {
                var phone = app.Launch();
                app.SignIn("demo", "demo", server.Url);
                // A toast appears, and the last outside record names the car pack the server
                // lacks.
                Assert.True(phone.WaitFor("toast", AppFixture.Wait), phone.Screen());
                Assert.Contains("icons-cars", phone.Outside.Last());
                phone.Tap("Trucks");
                phone.Tap("GAZelle");
                Assert.DoesNotContain("(img 02.png)", phone.Screen());
                Assert.Contains("[Trips.png]", phone.Screen());
                app.SignOut();
            }
            finally { server.StopAsync().Wait(); }
        }
    }
}
