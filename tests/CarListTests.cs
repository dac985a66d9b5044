/*
 * Signs in to the demo account, checks the top groups' counts and one vehicle row's fields, opens
 * a nested group, then reloads it twice. The refresh button and the pull gesture are each proved
 * by exactly one more SubNodes request at the server, counted from a baseline taken before them.
 */
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J5: the car list with its groups and refresh, through MainActivity.</summary>
    [Collection("app")]
    public class CarListTests
    {
        private readonly AppFixture app;
        public CarListTests(AppFixture app) => this.app = app;

        [Fact]
        public void GroupsOpenTheirRowsAndRefreshReloads()
        {
            var phone = app.LaunchDemo();
            var screen = phone.Screen();
            Assert.Contains("3 | Trucks", screen);
            Assert.Contains("2 | Service cars", screen);
            Assert.Contains("Ural 4320 106 | E106XX174 | ■ stopped | ", screen);
            // The age before "days ago" depends on today's date, so only the fixed text around it
            // is matched.
            Assert.Contains(" days ago | Depot, 12 Promyshlennaya St", screen);

            phone.Tap("Trucks");
            Assert.Contains("2 | Long haul", phone.Screen());
            Assert.Contains("GAZelle Next 103 | B103OP174", phone.Screen());
            phone.Tap("Long haul");
            screen = phone.Screen();
            Assert.Contains("== Long haul ==", screen);
            Assert.Contains("Volvo FH 101 | A101BC174", screen);
            Assert.Contains("Volvo FH 102 | A102BC174", screen);

            int loads = app.Requests("/ApiMobile/SubNodes");
            phone.Tap("ic_refresh.png");
            // Eventually polls because the reload may reach the server after the tap returns; one
            // more request per action means one reload each.
            Assert.True(AppFixture.Eventually(() => app.Requests("/ApiMobile/SubNodes") == loads + 1));
            phone.Pull();
            Assert.True(AppFixture.Eventually(() => app.Requests("/ApiMobile/SubNodes") == loads + 2));
            Assert.Contains("Volvo FH 102 | A102BC174", phone.Screen());
        }
    }
}
