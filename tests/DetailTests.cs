/*
 * Opens a truck's details through Trucks, Long haul and Volvo FH 101, and checks its last values.
 * It then switches to the trips stage and steps its day back, then opens one trip's popup and
 * closes it. The day picker starts on today, and the right arrow on today changes neither the date
 * nor the InfoTrips count.
 */
using System;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J7: a vehicle's details: last values, a stage's rows for a day, the day arrows and a row's popup.</summary>
    [Collection("app")]
    public class DetailTests
    {
        private readonly AppFixture app;
        public DetailTests(AppFixture app) => this.app = app;

        [Fact]
        public void DetailsShowLastValuesAndStageRowsPerDay()
        {
            var phone = app.LaunchDemo("Trucks", "Long haul", "Volvo FH 101");
            var screen = phone.Screen();
            Assert.Contains("== Volvo FH 101  A101BC174", screen);
            Assert.Contains("Driver | Ivan Petrov", screen);
            Assert.Contains("LAST ADDRESS", screen);

            phone.Tap("TripsNew.png");
            // The long date pattern "D" of the test's current culture must match what the picker
            // prints.
            Assert.Contains("<datePicker>: " + DateTime.Today.ToString("D"), phone.Screen());
            int loads = app.Requests("/ApiMobile/InfoTrips");
            phone.Tap("right_arrow.png");
            Assert.Contains("<datePicker>: " + DateTime.Today.ToString("D"), phone.Screen());
            Assert.Equal(loads, app.Requests("/ApiMobile/InfoTrips"));

            phone.Tap("left_arrow.png");
            screen = phone.Screen();
            Assert.Contains("<datePicker>: " + DateTime.Today.AddDays(-1).ToString("D"), screen);
            Assert.Contains("1 | Start | 06:57 | End | 07:11", screen);
            Assert.Contains("4 trips", screen);

            // Tapping a time shown in one of yesterday's rows opens that trip's popup, and CANCEL
            // returns to the day's list with its four trips.
            phone.Tap("08:07");
            screen = phone.Screen();
            Assert.Contains("START", screen);
            Assert.Contains("Address | Fuel station, 2 Kopeyskoe Hwy", screen);
            Assert.Contains("Fuel used, l | ", screen);
            phone.Tap("CANCEL");
            Assert.Contains("4 trips", phone.Screen());
        }
    }
}
