/*
 * Checks the period screen behind the menu's One day entry. Range builds the screen text for a
 * start and an end. Preset picks a preset by name and returns the screen without carriage returns,
 * so that the line break in Range matches. Dispose sets the period back to one day after each
 * test.
 */
using System;
using System.Globalization;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J15 rules: the preset periods' arithmetic, and the typed period kept in order and across starts.</summary>
    [Collection("app")]
    public class PeriodRuleTests : IDisposable
    {
        private readonly AppFixture app;
        public PeriodRuleTests(AppFixture app) => this.app = app;
        public void Dispose() => app.BackToOneDay();

        private static string Range(DateTime from, DateTime to) =>
            $"<dpStartDate>: {from:dd.MM.yyyy}  <dpStartTime>: {from:HH:mm}\n  To  <dpEndDate>: {to:dd.MM.yyyy}  <dpEndTime>: {to:HH:mm}";

        private string Preset(string name)
        {
            app.Phone.Tap("SELECT PERIOD");
            app.Phone.Tap(name);
            return app.Phone.Screen().Replace("\r", "");
        }

        [Fact]
        public void PresetsSetTheirPeriods()
        {
            var phone = app.LaunchDemo();
            phone.Menu();
            phone.Tap("One day");
            var today = DateTime.Today;

            Assert.Contains(Range(today.AddDays(-6), today.AddDays(1)), Preset("Last 7 days"));

            // Days since the first day of the week in the current culture. For example, a
            // Wednesday with Monday first gives (3 - 1 + 7) % 7 = 2, so the previous week runs
            // from 9 days back to 2 days back.
            int back = ((int)today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
            Assert.Contains(Range(today.AddDays(-back - 7), today.AddDays(-back)), Preset("Previous week"));

            // Ten-day periods start on the 1st, 11th and 21st. On the 15th, the current period
            // starts on the 11th and the day before is the 10th, so the previous period runs from
            // the 1st to the 11th.
            var tenDay = new DateTime(today.Year, today.Month, today.Day <= 10 ? 1 : today.Day <= 20 ? 11 : 21);
            var before = tenDay.AddDays(-1);
            var previous = new DateTime(before.Year, before.Month, before.Day <= 10 ? 1 : before.Day <= 20 ? 11 : 21);
            Assert.Contains(Range(previous, tenDay), Preset("Previous ten-day period"));
        }

        [Fact]
        public void TypedEndBeforeStartMovesTheStartAndIsKept()
        {
            var phone = app.LaunchDemo();
            phone.Menu();
            phone.Tap("One day");
            var day = DateTime.Today.AddDays(-3);
            phone.Type("dpStartDate", $"{day:dd.MM.yyyy}");
            phone.Type("dpStartTime", "10:00");
            phone.Type("dpEndDate", $"{day:dd.MM.yyyy}");
            phone.Type("dpEndTime", "09:30");
            // An end of 09:30, before the 10:00 start, pulls the start to one minute before the
            // end, 09:29.
            var expected = Range(day.AddHours(9).AddMinutes(29), day.AddHours(9).AddMinutes(30));
            Assert.Contains(expected, phone.Screen().Replace("\r", ""));

            app.Launch(freshInstall: false);
            Assert.True(phone.WaitFor("Northern Logistics", AppFixture.Wait), phone.Screen());
            phone.Menu();
            Assert.Contains("One day (off)", phone.Screen());
            Assert.Contains(expected, phone.Screen().Replace("\r", ""));
        }
    }
}
