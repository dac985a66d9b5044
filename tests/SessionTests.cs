/*
 * Checks what the stub server records about the live connection: the organisation and hub of each
 * online login, and its removal on sign-out. Online takes the newest entry for a login from the
 * server's list, or null when that login is absent. The checks use Eventually because the app
 * connects in the background after the list is already on screen. One test stops the hub through
 * shared server state and must restore it.
 */
using System.Linq;
using StubServer;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J4 organisations, J11 the live connection and J14 sign-out.</summary>
    [Collection("app")]
    public class SessionTests
    {
        private readonly AppFixture app;
        public SessionTests(AppFixture app) => this.app = app;

        /// <summary>
        /// LastOrDefault picks the newest entry, so a login that was sent again with another
        /// organisation is the one checked.
        /// </summary>
        private OnlineUser Online(RunningServer server, string login) => server.State.Online.LastOrDefault(u => u.Login == login);

        [Fact]
        public void PickedOrganisationReloadsListAndLiveLoginAndIsRestoredWhenSaved()
        {
            var phone = app.Launch();
            app.SignIn("demo", "demo");
            Assert.True(phone.WaitFor("[Northern Logistics]", AppFixture.Wait), phone.Screen());
            phone.Tap("Northern Logistics");
            Assert.Contains("City Works", phone.Screen());
            phone.Tap("City Works");
            Assert.True(phone.WaitFor("Municipal", AppFixture.Wait), phone.Screen());
            Assert.DoesNotContain("Trucks", phone.Screen());
            // Picking City Works must send the live login again carrying that organisation's id, 2
            // here; the earlier entry still has OrgId 1.
            Assert.True(AppFixture.Eventually(() => Online(app.Server, "demo")?.OrgId == 2), "live login not re-sent");

            phone.Menu();
            phone.Tap("SETTINGS");
            // With Remember the organization on, signing out and back in must open on City Works
            // instead of the first organisation.
            phone.Tap("Remember the organization");
            phone.Back();
            app.SignOut();
            phone.Tap("LOG IN");
            Assert.True(phone.WaitFor("[City Works]", AppFixture.Wait), phone.Screen());
        }

        [Fact]
        public void SignInIsOnlineOnTheNewHubAndSignOutDisconnects()
        {
            var phone = app.Launch();
            app.SignIn("demo", "demo");
            Assert.True(phone.WaitFor("[Northern Logistics]", AppFixture.Wait), phone.Screen());
            Assert.True(AppFixture.Eventually(() => Online(app.Server, "demo")?.Hub == OnlineUser.AspNetCore), "not online");
            // No polling is needed here because the entry found above already carries its OrgId.
            Assert.Equal(1, Online(app.Server, "demo").OrgId);

            app.SignOut();
            Assert.Contains("[LOG IN]", phone.Screen());
            Assert.True(AppFixture.Eventually(() => Online(app.Server, "demo") == null), "still online after sign-out");
        }

        [Fact]
        public void LiveConnectionIsRetriedUntilTheHubAnswers()
        {
            // HubDown is shared server state. It is reset in finally so that tests run later in
            // the shared fixture get a working hub even if this one fails.
            app.Server.State.HubDown = true;
            try
            {
                var phone = app.Launch();
                app.SignIn("demo", "demo");
                Assert.True(phone.WaitFor("[Northern Logistics]", AppFixture.Wait), phone.Screen());
                // A fixed wait gives any connection attempt made during the outage time to run;
                // none of them may have succeeded.
                System.Threading.Thread.Sleep(2000);
                Assert.Null(Online(app.Server, "demo"));
            }
            finally { app.Server.State.HubDown = false; }
            // The app must come online once the hub answers, without signing in again, which shows
            // it kept retrying.
            Assert.True(AppFixture.Eventually(() => Online(app.Server, "demo")?.Hub == OnlineUser.AspNetCore), "not online once the hub answers");
        }

        [Fact]
        public void ServerBefore2021UsesTheOldHub()
        {
            var old = ServerHost.Start("http://127.0.0.1:0", "2020.5.1.0");
            try
            {
                var phone = app.Launch();
                app.SignIn("demo", "demo", old.Url);
                Assert.True(phone.WaitFor("[Northern Logistics]", AppFixture.Wait), phone.Screen());
                // The stub reports version 2020.5.1.0, so the live login must appear on the AspNet
                // hub and not on the AspNetCore one.
                Assert.True(AppFixture.Eventually(() => Online(old, "demo")?.Hub == OnlineUser.AspNet), "not online on the old hub");
                app.SignOut();
            }
            finally { old.StopAsync().Wait(); }
        }
    }
}
