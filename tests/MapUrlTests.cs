/*
 * Checks the map URLs the app builds: the node id and type for a group, the track period for a
 * route, the place and times of a stage, and the stage or stops options by server version. Tests
 * that change the period from the menu rely on Dispose. xUnit calls it after each test to set the
 * period back to one day. Day turns an offset from today into the yyyyMMdd date used in the URLs
 * and scripts.
 */
using System;
using StubServer;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J8: what the map URL names (level, period, stage place) and the options it carries for the server's version.</summary>
    [Collection("app")]
    public class MapUrlTests : IDisposable
    {
        private readonly AppFixture app;
        public MapUrlTests(AppFixture app) => this.app = app;
        public void Dispose() => app.BackToOneDay();

        private static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyyMMdd");

        [Fact]
        public void GroupMapsNameTheGroupFromItsRowAndFromInside()
        {
            var phone = app.LaunchDemo();
            phone.Tap("ic_car_map");
            Assert.True(phone.WaitFor("Positions: Trucks", AppFixture.Wait), phone.Screen());
            // Groups go with nodeType=1. From the row, Trucks is node 10; from inside, the folder
            // icon of Long haul gives node 11.
            Assert.Contains("LastPosition/10?nodeType=1&", phone.Screen());
            phone.Back();
            phone.Tap("Trucks");
            phone.Tap("Long haul");
            phone.Tap("ic_folder_cars");
            Assert.True(phone.WaitFor("Positions: Long haul", AppFixture.Wait), phone.Screen());
            Assert.Contains("LastPosition/11?nodeType=1&", phone.Screen());
        }

        [Fact]
        public void RouteCoversTheCarsLastDayOrTheChosenPeriod()
        {
            var phone = app.LaunchDemo();
            phone.Swipe("Ural", left: true);
            phone.Tap("ROUTE");
            // With no period chosen, the route covers the truck's whole last day of data, three
            // days back, from 0000 to 2359.
            var day = Day(-3);
            Assert.True(phone.WaitFor($"js: carTrackRefresh(106,'{day}-0000','{day}-2359')", AppFixture.Wait), phone.Screen());
            Assert.Contains($"Track/106?sd={day}-0000&ed={day}-2359&", phone.Screen());
            phone.Back();

            phone.Menu();
            phone.Tap("One day");
            phone.Type("dpEndDate", DateTime.Today.ToString("dd.MM.yyyy"));
            phone.Type("dpEndTime", "23:59");
            phone.Type("dpStartDate", DateTime.Today.AddDays(-2).ToString("dd.MM.yyyy"));
            phone.Type("dpStartTime", "00:00");
            phone.Back();
            phone.Swipe("Ural", left: true);
            phone.Tap("ROUTE");
            // With a typed period, the track follows it, from two days ago at 00:00 to today at
            // 23:59, instead of the truck's last day.
            Assert.True(phone.WaitFor($"Track/106?sd={Day(-2)}-0000&ed={Day(0)}-2359&", AppFixture.Wait), phone.Screen());
        }

        [Fact]
        public void StageMapShowsThePlaceAndTimeOfTheStage()
        {
            // Yesterday's third trip (the day before, whole).
            var phone = app.LaunchDemo("Trucks", "GAZelle", "TripsNew", "left_arrow", "11:27", "MAP");
            var day = Day(-1);
            // The script carries the trip's 11:27 and 11:39 times and its coordinates, while the
            // track request still spans the whole day.
            Assert.True(phone.WaitFor($"js: showLocation(103,'Trips',1,'{day}-1127','{day}-1139',55.16,61.402)", AppFixture.Wait), phone.Screen());
            Assert.Contains($"Track/103?sd={day}-0000&ed={day}-2359&", phone.Screen());

            // A stage name with an apostrophe stays inside its quoted script string.
            phone = app.LaunchDemo("Northern Logistics", "City Works");
            Assert.True(phone.WaitFor("Municipal", AppFixture.Wait), phone.Screen());
            foreach (var text in new[] { "Municipal", "Street cleaning", "Sweeper 201", "Ignition.png", "Engine on", "Driver's trips", "05:27", "MAP" })
                phone.Tap(text);
            Assert.True(phone.WaitFor(@"js: showLocation(201,'Driver\u0027s trips',1,", AppFixture.Wait), phone.Screen());
        }

        [Fact]
        public void StopsSwitchSendsStageNamesOnStageServersAndTheStopsFlagBefore()
        {
            // On the default server, the stage icons setting sends the stage names, and the track
            // request later carries them after stages=.
            var phone = app.LaunchDemo("Trucks", "GAZelle", "SwipeTrack", "SettingsMap", "STAGE ICONS");
            Assert.Contains("js: showStages([\"Trips\",\"Parkings\",\"Engine on\"])", phone.Screen());
            phone.Back();
            phone.Back();
            phone.Tap("SwipeTrack");
            Assert.True(phone.WaitFor("&flags=2&stages=Trips,Parkings,Engine on", AppFixture.Wait), phone.Screen());

            // The second argument starts this stub server with the older version 2019.1.1.0. With
            // it, the map settings offer STOPS instead of stage names.
            var old = ServerHost.Start("http://127.0.0.1:0", "2019.1.1.0");
            try
            {
                app.Launch();
                app.SignIn("demo", "demo", old.Url);
                Assert.True(phone.WaitFor("Trucks", AppFixture.Wait), phone.Screen());
                phone.Tap("Trucks");
                phone.Tap("GAZelle");
                phone.Tap("SwipeTrack");
                phone.Tap("SettingsMap");
                Assert.True(phone.WaitFor("STOPS (off)", AppFixture.Wait), phone.Screen());
                phone.Tap("STOPS");
                Assert.Contains("js: showStops(1)", phone.Screen());
                phone.Back();
                phone.Back();
                phone.Tap("SwipeTrack");
                // Turning STOPS on changes flags from 2 to 6, and no stages list is sent to the
                // older server.
                Assert.True(phone.WaitFor("&flags=6", AppFixture.Wait), phone.Screen());
                Assert.DoesNotContain("&stages=", phone.Screen());
                app.SignOut();
            }
            finally { old.StopAsync().Wait(); }
        }
    }
}
