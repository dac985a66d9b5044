/*
 * Runs one search session on the demo account: open a group, open the toolbar search box, type two
 * queries, then close it with Back. The assertions read both the phone's screen dump and the stub
 * server's request log. Request counts taken before an action are compared with counts after it.
 */
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J6: the bottom search button opens the toolbar search box; results come from the whole organisation.</summary>
    [Collection("app")]
    public class SearchTests
    {
        private readonly AppFixture app;
        public SearchTests(AppFixture app) => this.app = app;

        [Fact]
        public void SearchListsOrganisationMatchesAndClosingReloads()
        {
            var phone = app.LaunchDemo();
            phone.Tap("Trucks");
            phone.Tap("Long haul");
            phone.Tap("ic_search.png");
            Assert.Contains("search: |", phone.Screen());

            phone.Type("search", "octavia");
            var screen = phone.Screen();
            Assert.Contains("Skoda Octavia 104 | C104KM174", screen);
            Assert.DoesNotContain("Volvo", screen);
            // The query must reach the server's Find endpoint; matching only the rows already on
            // screen would leave no such request.
            Assert.Contains("POST /ApiMobile/Find demo", app.Server.State.Requests);

            phone.Type("search", "no such car");
            Assert.Contains("(no rows)", phone.Screen());

            // Counted before Back so that the last assertion shows closing the search causes
            // exactly one new SubNodes load.
            int loads = app.Requests("/ApiMobile/SubNodes");
            phone.Back();
            screen = phone.Screen();
            Assert.DoesNotContain("search:", screen);
            Assert.Contains("Volvo FH 101 | A101BC174", screen);
            Assert.Equal(loads + 1, app.Requests("/ApiMobile/SubNodes"));
        }
    }
}
