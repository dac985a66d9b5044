/*
 * Covers the apps offered by a map long tap or by a row's STILL action. Without Google Maps in the
 * installed packages, the choice opens its market page; with it, a geo: intent for the tapped
 * point. Headless.InstalledPackages is static, so the test removes what it added in finally.
 */
using System.Linq;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J12: which apps are offered, a missing app, and a vehicle without data.</summary>
    [Collection("app")]
    public class ExternalAppChoiceTests
    {
        private readonly AppFixture app;
        public ExternalAppChoiceTests(AppFixture app) => this.app = app;

        [Fact]
        public void MapLongTapOffersNoAppleMapsOnGooglePlayAndAMissingAppOpensTheMarket()
        {
            var phone = app.LaunchDemo();
            phone.Tap("ic_org_cars");
            // The long tap at these coordinates opens the app menu, which must have no Apple
            // entry.
            phone.LongTap(55.15, 61.35);
            Assert.DoesNotContain("Apple", phone.Screen());
            phone.Tap("Show in Google Maps");
            Assert.Contains("intent android.intent.action.VIEW market://details?id=com.google.android.apps.maps", phone.Outside.Last());

            Headless.InstalledPackages.Add("com.google.android.apps.maps");
            try
            {
                phone.LongTap(55.15, 61.35);
                phone.Tap("Show in Google Maps");
                Assert.Contains("geo:55.15,61.35?q=55.15,61.35", phone.Outside.Last());
            }
            finally { Headless.InstalledPackages.Remove("com.google.android.apps.maps"); }
        }

        [Fact]
        public void VehicleThatNeverReportedOffersNoAppsButItsAlert()
        {
            var phone = app.LaunchDemo("Service cars");
            // A left swipe reveals the row's actions. For a vehicle that never reported, STILL
            // gives the No data alert instead of the app menu.
            phone.Swipe("Lada Vesta", left: true);
            phone.Tap("STILL");
            Assert.Contains("alert: Error", phone.Screen());
            Assert.Contains("No data", phone.Screen());
            phone.Tap("OK");
            Assert.DoesNotContain("Show in Google Maps", phone.Screen());
        }

        [Fact]
        public void VehicleWithoutCoordinatesShowsItsAlertWhenAnAppIsChosen()
        {
            var phone = app.LaunchDemo("Northern Logistics", "City Works", "Municipal");
            // Here the menu does appear, and the missing-coordinates alert only shows once an app
            // is picked.
            phone.Swipe("Garbage truck 202", left: true);
            phone.Tap("STILL");
            phone.Tap("Show in Google Maps");
            Assert.Contains("The vehicle has no coordinates", phone.Screen());
            phone.Tap("OK");
        }
    }
}
