/*
 * Checks push handling against the tokens the stub server stores. Tokens lists the tokens sent for
 * a login in stored order, so a baseline taken before sign-in isolates the new ones. Pushes then
 * show as alerts while signed in, and also after the list loads when a notification starts the
 * app.
 */
using System.Linq;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J10: the push token reaches the server; a push shows its alert, also when it started the app.</summary>
    [Collection("app")]
    public class PushTests
    {
        private readonly AppFixture app;
        public PushTests(AppFixture app) => this.app = app;

        private string[] Tokens(string login) => app.Server.State.PushTokens.Where(t => t.Login == login).Select(t => t.Token).ToArray();

        [Fact]
        public void TokenReachesServerAndAnotherLoginRefreshesIt()
        {
            var phone = app.Launch();
            var before = Tokens("demo");
            app.SignIn("demo", "demo");
            Assert.True(phone.WaitFor("[Northern Logistics]", AppFixture.Wait), phone.Screen());
            // Eventually polls because the token may be sent after the list appears.
            Assert.True(AppFixture.Eventually(() => Tokens("demo").Except(before).Any()), "no token sent");
            var first = Tokens("demo").Except(before).Last();

            // DEMO is another login (another server address): the token is deleted, fetched anew and sent.
            app.SignOut();
            phone.Tap("DEMO");
            Assert.True(phone.WaitFor("[Northern Logistics]", AppFixture.Wait), phone.Screen());
            Assert.True(AppFixture.Eventually(() => Tokens("demo").Last() != first), "token not refreshed");
        }

        [Fact]
        public void PushShowsAlertWhileSignedIn()
        {
            var phone = app.LaunchDemo();
            // The push's title and body must both show on screen.
            phone.Push("Geofence", "Volvo FH 101 left Depot");
            Assert.True(phone.WaitFor("Volvo FH 101 left Depot", AppFixture.Wait), phone.Screen());
            Assert.Contains("Geofence", phone.Screen());
        }

        [Fact]
        public void StartFromNotificationShowsItAfterTheListLoads()
        {
            var phone = app.LaunchDemo();
            // Relaunching without a fresh install keeps the saved sign-in, and the options make
            // this notification the cause of the start.
            phone = app.Launch(freshInstall: false, o => { o.NotificationTitle = "Fuel"; o.NotificationBody = "Refuel 40 l"; });
            Assert.True(phone.WaitFor("Refuel 40 l", AppFixture.Wait), phone.Screen());
            phone.Tap("OK");
            Assert.Contains("Trucks", phone.Screen());
        }
    }
}
