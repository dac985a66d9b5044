/*
 * Drives a map page hosted in a HybridWebView by building JavaScript call strings and evaluating
 * them in the view; the view-level helpers do nothing when there is no view. Two scripts taken
 * from TrackParamMapPage are stored by SetTrackParam and replayed by Navigated after the page
 * loads, until ResetNavigated clears them. The remaining classes are JSON shapes for vehicles,
 * stages, groups and virtual trees; their JsonProperty names fix the server keys they map to.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using AutoGRAPHMobile.Dependency;
using AutoGRAPHMobile.ViewModels;
using AutoGRAPHMobile.Classes;

using XamarinCustomRenderers;
using Xamarin.Forms;
using AutoGRAPHMobile.Classes.Maps;

namespace AutoGRAPHMobile.Server
{
    class MapScriptToWeb
    {
        HybridWebView mapView;
        /// <summary>
        /// Empty means nothing to replay; Navigated checks both fields before evaluating them.
        /// </summary>
        string strScriptCarTrackRefresh = String.Empty;
        string strScriptShowLocation = String.Empty;

        /// <summary>
        /// A fixed en-US culture makes numbers format with a '.' decimal point, so a device culture
        /// that uses a comma cannot split one coordinate into two JavaScript arguments.
        /// </summary>
        System.Globalization.CultureInfo ciUS = new System.Globalization.CultureInfo("en-US");

        internal MapScriptToWeb(HybridWebView mapView) {
            this.mapView = mapView;
        }

        /// <summary>
        /// Creates a new MapPage for each call and passes it the URL, account, track parameters and
        /// car before returning it.
        /// </summary>
        internal static IMapPage GetMapPage(string url, Account account, TrackParamMapPage trackParam, string title, string comment, Car car, MainPageCS MasterDetail)
        {
            IMapPage mapPage = new MapPage(MasterDetail);
            mapPage.SetCurrentUrl(url, account, trackParam, title, comment, car);
            return mapPage;
        }

        /// <summary>
        /// Minute precision with a dash between date and time, matching the sd and ed values the
        /// request builder sends.
        /// </summary>
        internal static string getMapDateTimeString(DateTime dateTime) {
            return dateTime.ToString("yyyyMMdd-HHmm");
        }

        /// <summary>
        /// Runs the track refresh script before the location script; an empty script is skipped.
        /// </summary>
        internal void Navigated() {
            if (!String.IsNullOrEmpty(strScriptCarTrackRefresh)) {
                mapView.Eval(strScriptCarTrackRefresh);
            }
            if (!String.IsNullOrEmpty(strScriptShowLocation)) {
                mapView.Eval(strScriptShowLocation);
            }
        }

        internal void ResetNavigated() {
            strScriptCarTrackRefresh = String.Empty;
            strScriptShowLocation = String.Empty;
        }

        #region вспомогательные методы
        internal void zoomIn() {
            if (mapView != null) {
                mapView.Eval("mapZoomIn()");
            }
        }

        internal void zoomOut() {
            if (mapView != null) {
                mapView.Eval("mapZoomOut()");
            }
        }

        /// <summary>
        /// The bool becomes 0 or 1 for the script, so showStops(true) evaluates "showStops(1)".
        /// </summary>
        internal void showStops(bool state) {
            if (mapView != null) {
                mapView.Eval(scriptShowStops(state ? 1 : 0));
            }
        }

        internal void showTrack(bool state) {
            if (mapView != null) {
                mapView.Eval(scriptShowTrack(state ? 1 : 0));
            }
        }

        internal void switchFocusMode(bool state) {
            if (mapView != null) {
                mapView.Eval(scriptSwitchFocusMode(state ? 1 : 0));
            }
        }

        internal void showPoints(bool state) {
            if (mapView != null) {
                mapView.Eval(scriptShowPoints(state ? 1 : 0));
            }
        }

        internal void showPointLabels(bool state) {
            if (mapView != null) {
                mapView.Eval(scriptShowPointsLabels(state ? 1 : 0));
            }
        }

        internal void showPointImages(bool state) {
            if (mapView != null) {
                mapView.Eval(scriptShowPointsImages(state ? 1 : 0));
            }
        }

        /// <summary>
        /// A null list becomes an empty array, so the page receives "showStages([])" instead of
        /// "showStages(null)".
        /// </summary>
        internal void ShowStages(string[] nameStages) {
            if (mapView != null) {
                if (nameStages == null) {
                    nameStages = new string[] { };
                }
                mapView.Eval(scriptShowStages(nameStages));
            }
        }

        internal void loadCurrentMap(MapData map) {
            if (mapView != null) {
                mapView.Eval(scriptChangeMap(map));
            }
        }

        internal void ShowMyLocation(double latitude, double longitude, double radius) {
            if (mapView != null) {
                mapView.Eval(showMyLocation(latitude, longitude, radius));
            }
        }

        internal void SetTrackParam(TrackParamMapPage trackParam) {
            strScriptCarTrackRefresh = trackParam.StrScriptCarTrackRefresh;
            strScriptShowLocation = trackParam.StrScriptShowLocation;
        }

        /// <summary>
        /// Unlike the helpers above, this and ClearMapCache call mapView without a null check.
        /// </summary>
        internal void SetMapCache(bool enabled) {
            mapView.SetMapCache(enabled);
            App.LoggingService.Info(String.Format("mapView.SetMapCache({0})", enabled.ToString()));
        }

        internal void ClearMapCache(Action completionHandler) {
            mapView.ClearMapCache(completionHandler);
        }

        string scriptShowPoints(int state) {
            return String.Format("showPoints({0:d})", state);
        }

        /// <summary>
        /// The JavaScript function called here is the plural "showTracks".
        /// </summary>
        string scriptShowTrack(int state) {
            return String.Format("showTracks({0:d})", state);
        }

        string scriptSwitchFocusMode(int state) {
            return String.Format("switchFocusMode({0:d})", state);
        }

        string scriptShowStops(int state) {
            return String.Format("showStops({0:d})", state);
        }

        public string scriptShowPointsLabels(int state) {
            return String.Format("showPointLabels({0:d})", state);
        }

        public string scriptShowPointsImages(int state) {
            return String.Format("showPointImages({0:d})", state);
        }

        /// <summary>
        /// The layer name is placed between single quotes as a JavaScript string literal,
        /// unchanged.
        /// </summary>
        string scriptChangeMap(MapData map) {
            return String.Format("changeLayerByName('{0}')", map.value);
        }

        string scriptShowStages(string[] nameStages) {
            // Serializes to a JSON array literal, so names "A" and "B" become
            // showStages(["A","B"]).
            string StrJson = JsonConvert.SerializeObject(nameStages);
            return String.Format("showStages({0})", StrJson);
        }

        string showMyLocation(double latitude, double longitude, double radius) {
            // With f6 and f2, latitude 55.5 and radius 12.3 print as 55.500000 and 12.30.
            return String.Format(ciUS, "showMyLocation({0:f6},{1:f6},{2:f2})", latitude, longitude, radius);
        }
        #endregion
    }

    public class StageFuelInfo
    {
        public string Name { get; set; }
        public string Level { get; set; }
    }

    public class StageResultData 
    {
        [JsonProperty(PropertyName = "Name")]
        public string Name;
        [JsonProperty(PropertyName = "Names")]
        public string[] Names;
        [JsonProperty(PropertyName = "OptionalNames")]
        public string[] OptionalNames;
        [JsonProperty(PropertyName = "Items")]
        public MobileStageResultItem[] Items;
    }

    /// <summary>
    /// Json.NET also reads the internal fields here because each one has a JsonProperty attribute.
    /// </summary>
    public class VehicleData {
        [JsonProperty(PropertyName = "ID")]
        internal long id;

        [JsonProperty(PropertyName = "Name")]
        public string name;

        [JsonProperty(PropertyName = "VRN")]
        public string gosNumber;

        /// <summary>
        /// Серийный номер
        /// </summary>
        [JsonProperty(PropertyName = "Serial")]
        internal int serial;

        [JsonProperty(PropertyName = "State")]
        internal int stateInteger;

        [JsonProperty(PropertyName = "Icon")]
        internal string icon;

        [JsonProperty(PropertyName = "Color")]
        internal string color;

        [JsonProperty(PropertyName = "Backlayer")]
        internal string backlayer;

        [JsonProperty(PropertyName = "BacklayerColor")]
        internal string backlayerColor;

        /// <summary>
        /// Время обновления
        /// </summary>
        [JsonProperty(PropertyName = "LastDT")]
        [JsonConverter(typeof(CarDateTimeConverter))]
        internal DateTime lastTime;

        [JsonProperty(PropertyName = "LastAddr")]
        public string address;

        [JsonProperty(PropertyName = "LastAddrDist")]
        internal int lastAddressDist;

        [JsonProperty(PropertyName = "LastAddrSource")]
        internal string lastAddressSource;

        [JsonProperty(PropertyName = "r")]
        internal int r;

        /// <summary>
        /// Данные об остановке
        /// </summary>
        [JsonProperty(PropertyName = "DTDiff")]
        public string DTDiff;

        [JsonProperty(PropertyName = "statuses")]
        internal LastPositionStatus[] statuses;

        /// <summary>
        /// Положение этапов по yyyyMMyy-hhmm
        /// </summary>
        [JsonProperty(PropertyName = "Stages")]
        internal JStageModuleInfo[] Stages;

        /// <summary>
        /// Nullable, so a vehicle with no known position keeps null coordinates instead of 0.
        /// </summary>
        [JsonProperty(PropertyName = "Lat")]
        internal Double? Lat;

        [JsonProperty(PropertyName = "Lng")]
        internal Double? Lng;

        /// <summary>
        /// Stays −1 when the JSON has no Speed key, which separates "no data" from a real speed of
        /// zero.
        /// </summary>
        [JsonProperty(PropertyName = "Speed")]
        internal Double speed = -1;

        [JsonProperty(PropertyName = "Splitters")]
        internal NameItem[] Splitters;

        //StateColor = 1, //лампочка
        //StateColor = 2, //трубка (звонок)
        //StateColor = 3, //маяк
        [JsonProperty(PropertyName = "StateColor")]
        internal int StateColor;
    }

    /// <summary>
    /// Has no JsonProperty attributes, so Json.NET matches keys to the property names.
    /// </summary>
    public class VehicleGroupData {
        public long ID { get; set; }
        public string Name { get; set; }
        public int TotalObjects { get; set; }
    };

    /// <summary>
    /// The internal fields are filled only because each carries a JsonProperty name.
    /// </summary>
    class VirtualTree
    {
        [JsonProperty(PropertyName = "Icon")]
        internal string Icon;

        [JsonProperty(PropertyName = "GroupID")]
        internal int GroupID;

        [JsonProperty(PropertyName = "ID")]
        internal int ID;

        [JsonProperty(PropertyName = "Name")]
        internal string Name;
    }
}
