/*
 * Opens a vehicle's stage views on the demo account and checks three rules. The fuel chooser must
 * keep its chosen group when the day changes. The totals setting must apply without a new request.
 * A second vehicle must open on the stage tab chosen last. Tabs are chosen by tapping their image
 * names, and left_arrow moves the shown day back.
 */
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J7 rules of the stage view: the grouped (fuel) reply's chooser, the totals setting and the restored tab.</summary>
    [Collection("app")]
    public class StageRuleTests
    {
        private readonly AppFixture app;
        public StageRuleTests(AppFixture app) => this.app = app;

        [Fact]
        public void FuelChooserShowsLevelsAndKeepsItsGroupOnAnotherDay()
        {
            // The taps here lead to the Volvo FH 101 fuel tab, one day back.
            var phone = app.LaunchDemo("Trucks", "Long haul", "Volvo FH 101", "Fuel up 1.png", "left_arrow.png");
            Assert.Contains("07:43 | Before, l | 237.2 | After, l | 307.2", phone.Screen());

            phone.Tap("Refuels Start level");
            var chooser = phone.Screen();
            Assert.Contains("Drains | Start level 239.3 l | End level 293.8 l | Refuelled: 70.0 l (1) | Drained: 0.0 l (0)", chooser);
            phone.Tap("Drains");
            // Choosing Drains in the chooser leaves no rows for that day.
            Assert.Contains("NO DATA", phone.Screen());

            phone.Tap("left_arrow.png");
            // Going back another day keeps Drains: the row shown drops from 274.3 to 239.3, a
            // drain, not a refuel.
            Assert.Contains("23:20 | Before, l | 274.3 | After, l | 239.3", phone.Screen());
        }

        [Fact]
        public void TotalsRowFollowsTheSettingFromTheLastReply()
        {
            var phone = app.LaunchDemo("Trucks", "Long haul", "Volvo FH 101", "TripsNew.png", "left_arrow.png");
            Assert.Contains("4 trips", phone.Screen());
            int loads = app.Requests("/ApiMobile/InfoTrips");

            phone.Menu();
            phone.Tap("SETTINGS");
            phone.Tap("Show totals row");
            phone.Back();
            var screen = phone.Screen();
            // With totals off, trip 4's own row shows where the "4 trips" summary was.
            Assert.Contains("4 | Start | 15:27", screen);
            Assert.DoesNotContain("4 trips", screen);
            // An equal count shows the view was rebuilt from the last InfoTrips reply, with no new
            // request.
            Assert.Equal(loads, app.Requests("/ApiMobile/InfoTrips"));
        }

        [Fact]
        public void NextVehicleOpensOnTheLastChosenStage()
        {
            var phone = app.LaunchDemo("Trucks", "Long haul", "Volvo FH 101", "TripsNew.png");
            phone.Back();

            phone.Tap("Volvo FH 102");
            var screen = phone.Screen();
            Assert.Contains("== Volvo FH 102", screen);
            // The trips tab must be the selected one for the new vehicle, showing trip rows and
            // not the LAST ADDRESS view.
            Assert.Contains("[ic_tab_trips_y.png]*", screen);
            Assert.Contains("1 | Start | ", screen);
            Assert.DoesNotContain("LAST ADDRESS", screen);
        }
    }
}
