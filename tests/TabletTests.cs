using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>The tablet layout: the list beside the map, the organisation's map at organisation level.</summary>
    [Collection("app")]
    public class TabletTests
    {
        private readonly AppFixture app;
        public TabletTests(AppFixture app) => this.app = app;

        [Fact]
        public void TabletShowsTheListBesideTheMapAndAPhoneAfterwardsDoesNot()
        {
            var phone = app.Launch(configure: o => o.Tablet = true);
            phone.Tap("DEMO");
            Assert.True(phone.WaitFor("Positions: Northern Logistics", AppFixture.Wait), phone.Screen());
            var screen = phone.Screen();
            Assert.True(screen.IndexOf("Trucks") < screen.IndexOf("LastPosition/1?nodeType=2&"), screen);
            phone.Tap("ic_car_map");
            Assert.True(phone.WaitFor("Positions: Trucks", AppFixture.Wait), phone.Screen());
            Assert.Contains("Service cars", phone.Screen());
            phone.Tap("Menu");
            phone.Tap("SIGN OUT");

            phone = app.Launch(configure: o => o.Tablet = false);
            phone.Tap("DEMO");
            Assert.True(phone.WaitFor("≡", AppFixture.Wait), phone.Screen());
            Assert.DoesNotContain("LastPosition", phone.Screen());
        }
    }
}
