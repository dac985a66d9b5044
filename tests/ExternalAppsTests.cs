/*
 * Adds Yandex Navigator through the launch options, swipes a truck row, opens STILL, checks that
 * all five apps are listed, then picks the navigator. The expected route starts at the headless
 * phone's fixed location and ends at the vehicle's coordinates. It is formatted with the invariant
 * culture so the decimals use dots.
 */
using System.Globalization;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J12: the row's "Still" offers the navigation and taxi apps; the chosen one starts with the route.</summary>
    [Collection("app")]
    public class ExternalAppsTests
    {
        private readonly AppFixture app;
        public ExternalAppsTests(AppFixture app) => this.app = app;

        [Fact]
        public void StillStartsTheChosenNavigatorWithARouteFromThePhoneToTheVehicle()
        {
            var phone = app.Launch(configure: o => o.InstalledPackages.Add("ru.yandex.yandexnavi"));
            phone.Tap("DEMO");
            Assert.True(phone.WaitFor("Ural", AppFixture.Wait), phone.Screen());
            phone.Swipe("Ural", left: true);
            phone.Tap("STILL");
            var menu = phone.Screen();
            foreach (var item in new[] { "Show in Google Maps", "Route in Yandex Navigator", "Order a Yandex Go taxi", "Route in 2GIS", "Order a Citymobil taxi" })
                Assert.Contains(item, menu);
            phone.Tap("Route in Yandex Navigator");
            var route = string.Format(CultureInfo.InvariantCulture, "yandexnavi://build_route_on_map?lat_from={0}&lon_from={1}&lat_to=55.154&lon_to=61.352", Headless.Latitude, Headless.Longitude);
            Assert.True(phone.WaitFor("intent android.intent.action.VIEW " + route, AppFixture.Wait), phone.Screen());
            // Removed from the shared Headless list so that later tests do not see the navigator
            // as installed.
            Headless.InstalledPackages.Remove("ru.yandex.yandexnavi");
        }
    }
}
