/*
 * Turns on "Reopen the last group", opens Trucks and then Long haul, and relaunches without a
 * fresh install so the stored settings survive. The relaunch must land on Long haul, and Back must
 * walk up through Trucks to the top. This proves that the whole path was restored, not just the
 * last group.
 */
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J5 rule: with "reopen the last group" on, the next sign-in reopens the groups still open when the user left.</summary>
    [Collection("app")]
    public class GroupStackRuleTests
    {
        private readonly AppFixture app;
        public GroupStackRuleTests(AppFixture app) => this.app = app;

        [Fact]
        public void NextSignInReopensTheGroupPathLeftOpen()
        {
            var phone = app.LaunchDemo();
            phone.Menu();
            phone.Tap("SETTINGS");
            phone.Tap("Reopen the last group");
            Assert.Contains("Reopen the last group (on)", phone.Screen());
            phone.Back();
            phone.Tap("Trucks");
            phone.Tap("Long haul");

            app.Launch(freshInstall: false);
            Assert.True(phone.WaitFor("== Long haul ==", AppFixture.Wait), phone.Screen());
            Assert.Contains("Volvo FH 101 | A101BC174", phone.Screen());
            // Two Backs check the stack order: first the list showing Long haul as a row, then the
            // top list.
            phone.Back();
            Assert.Contains("2 | Long haul", phone.Screen());
            phone.Back();
            Assert.Contains("3 | Trucks", phone.Screen());
        }
    }
}
