/*
 * Changes the period from the main menu while a vehicle's trips are open. It then checks that the
 * date pickers, the reloaded trips and the track request all use the new range. Dispose returns
 * the fixture to one day after each test, so a test that follows does not inherit the changed
 * period.
 */
using System;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J15: the main menu's period selector sets the interval; an open details page and its route follow it.</summary>
    [Collection("app")]
    public class TimeIntervalTests : IDisposable
    {
        private readonly AppFixture app;
        public TimeIntervalTests(AppFixture app) => this.app = app;
        public void Dispose() => app.BackToOneDay();

        [Fact]
        public void PeriodFromTheMenuReloadsOpenDetailsAndTheRoute()
        {
            var phone = app.LaunchDemo("Trucks", "Long haul", "Volvo FH 101", "TripsNew.png");
            phone.Menu();
            phone.Tap("One day");
            phone.Tap("SELECT PERIOD");
            phone.Tap("Previous day");
            // Previous day runs from midnight yesterday to midnight today, so from and to are
            // those two days. The pickers show them as dd.MM.yyyy with 00:00, and the track query
            // shows them as yyyyMMdd-0000.
            DateTime from = DateTime.Today.AddDays(-1), to = DateTime.Today;
            var screen = phone.Screen();
            Assert.Contains($"<dpStartDate>: {from:dd.MM.yyyy}  <dpStartTime>: 00:00", screen);
            Assert.Contains($"<dpEndDate>: {to:dd.MM.yyyy}  <dpEndTime>: 00:00", screen);

            phone.Back();
            screen = phone.Screen();
            Assert.DoesNotContain("<datePicker>", screen);
            // Closing the selector must reload the open trips for the new range.
            Assert.Contains("1 | Start | 06:57 | End | 07:11", screen);
            Assert.Contains("4 trips", screen);

            int maps = app.Requests("/ApiMobile/Track/101");
            phone.Tap("SwipeTrack.png");
            Assert.Contains($"/ApiMobile/Track/101?sd={from:yyyyMMdd}-0000&ed={to:yyyyMMdd}-0000&", phone.Screen());
            // Eventually is used because the track request is sent after the tap returns; exactly
            // one new request must be counted.
            Assert.True(AppFixture.Eventually(() => app.Requests("/ApiMobile/Track/101") == maps + 1));
        }
    }
}
