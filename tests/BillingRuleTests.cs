/*
 * Taps two vehicles that must not open details, one with billing off and one that never reported,
 * and checks that each gives an Error alert with its own text.
 */
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J5/J7 rule: a vehicle with billing off (r=1) or that never reported opens no details, only its alert.</summary>
    [Collection("app")]
    public class BillingRuleTests
    {
        private readonly AppFixture app;
        public BillingRuleTests(AppFixture app) => this.app = app;

        [Fact]
        public void BlockedOrSilentVehicleAlertsInsteadOfDetails()
        {
            var phone = app.LaunchDemo();
            phone.Tap("Service cars");
            // The baseline is taken after the group opens, so the equal count at the end shows
            // that neither tap sent a details request.
            int infos = app.Requests("/ApiMobile/GetLastInfo");

            phone.Tap("Skoda Octavia 104");
            Assert.Contains("alert: Error", phone.Screen());
            Assert.Contains("service is not paid", phone.Screen());
            phone.Tap("OK");

            phone.Tap("Lada Vesta 105");
            Assert.Contains("alert: Error", phone.Screen());
            Assert.Contains("No data", phone.Screen());
            phone.Tap("OK");

            // The group page is still showing after both alerts, so no details page was pushed.
            Assert.Contains("== Service cars ==", phone.Screen());
            Assert.Equal(infos, app.Requests("/ApiMobile/GetLastInfo"));
        }
    }
}
