/*
 * Launches with the tablet option, where the list shares the screen with a map. It checks that the
 * map first shows the organisation, then follows what is chosen in the list. The app is then
 * relaunched as a phone over the same data to check that no map appears beside the list.
 */
using System.Linq;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>The tablet layout: the list beside the map, which shows the organisation, then what the list asks.</summary>
    [Collection("app")]
    public class TabletTests
    {
        private readonly AppFixture app;
        public TabletTests(AppFixture app) => this.app = app;

        [Fact]
        public void TabletShowsTheListBesideTheMapAndAPhoneAfterwardsDoesNot()
        {
            var phone = app.Launch(configure: o => o.Tablet = true);
            try
            {
                phone.Tap("DEMO");
                Assert.True(phone.WaitFor("Positions: Northern Logistics", AppFixture.Wait), phone.Screen());
                var screen = phone.Screen();
                // In the screen dump the list's "Trucks" must come before the map's LastPosition
                // request for the organisation.
                Assert.True(screen.IndexOf("Trucks") < screen.IndexOf("LastPosition/1?nodeType=2&"), screen);

                phone.Tap("Trucks");
                phone.Tap("GAZelle");
                phone.Tap("TripsNew");
                phone.Tap("left_arrow");
                phone.Tap("11:27");
                phone.Tap("MAP");
                // After picking the 11:27 trip and MAP, the map must get a showLocation call for
                // that trip.
                Assert.True(phone.WaitFor("js: showLocation(103,'Trips',1,", AppFixture.Wait), phone.Screen());
                Assert.Contains("11:39", phone.Screen());

                phone.Back();
                phone.Back();
                phone.Tap("Menu");
                phone.Tap("SIGN OUT");
                Assert.True(AppFixture.Eventually(() => !app.Server.State.Online.Any(u => u.Login == "demo")), "still online after sign-out");
            }
            finally { phone = app.Launch(freshInstall: false, configure: o => o.Tablet = false); }

            phone.Tap("DEMO");
            Assert.True(phone.WaitFor("≡", AppFixture.Wait), phone.Screen());
            // A phone layout makes no LastPosition request next to the list.
            Assert.DoesNotContain("LastPosition", phone.Screen());
        }
    }
}
