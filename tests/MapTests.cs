/*
 * Opens a truck's position map from its row and checks the page URL and its trailing options. It
 * then works the map's layer, settings and my-location controls and checks the scripts they send.
 * Going back and opening the organisation map checks that the satellite layer and geofences carry
 * over to the next map.
 */
using System.Globalization;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J8: a vehicle's position map, as the row's "On map" opens it, and the map's own controls.</summary>
    [Collection("app")]
    public class MapTests
    {
        private readonly AppFixture app;
        public MapTests(AppFixture app) => this.app = app;

        [Fact]
        public void OnMapShowsTheServersPositionPageAndItsControlsAct()
        {
            var phone = app.LaunchDemo();
            phone.Swipe("Ural", left: true);
            phone.Tap("ON MAP");
            Assert.True(phone.WaitFor("Position: Ural 4320 106", AppFixture.Wait), phone.Screen());
            Assert.Contains("web: http://m.demo-server.example/ApiMobile/LastPosition/106?nodeType=0&token=", phone.Screen());
            // Carriage returns are removed so that "stages=" followed by a newline matches on
            // either newline style.
            Assert.Contains("&map=osm&flags=2&stages=\n", phone.Screen().Replace("\r", ""));

            phone.Tap("OpenStreetMap");
            phone.Tap("Satellite");
            phone.Tap("SettingsMap");
            phone.Tap("GEOFENCES");
            phone.Tap("CLOSE");
            phone.Tap("ic_map_my_location");
            // Latitude and longitude use six decimals and accuracy uses two, with the invariant
            // culture so the script gets dots.
            var fix = string.Format(CultureInfo.InvariantCulture, "js: showMyLocation({0:f6},{1:f6},{2:f2})", Headless.Latitude, Headless.Longitude, Headless.Accuracy);
            Assert.True(phone.WaitFor(fix, AppFixture.Wait), phone.Screen());
            Assert.Contains("js: changeLayerByName('sat')", phone.Screen());
            Assert.Contains("js: showPoints(1)", phone.Screen());

            // A long tap offers the external apps, and the two Backs then leave the menu and the
            // map.
            phone.LongTap(55.15, 61.35);
            Assert.Contains("Show in Google Maps", phone.Screen());
            phone.Back();
            phone.Back();
            // The next map opens with the chosen layer and the geofences on.
            phone.Tap("ic_org_cars");
            Assert.True(phone.WaitFor("Positions: Northern Logistics Map: Satellite. Shown: geofences, tracks.", AppFixture.Wait), phone.Screen());
            Assert.Contains("LastPosition/1?nodeType=2&", phone.Screen());
        }
    }
}
