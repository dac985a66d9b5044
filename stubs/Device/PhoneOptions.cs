// Stands in for the phone: how the phone is set up before the app is started (kind of device,
// app data folder, a hosts file, the GPS fix, the apps installed beside it, and whether the app
// is opened by tapping a notification).
using System;
using System.Collections.Generic;

namespace DeviceStandIn
{
    public class PhoneOptions
    {
        /// <summary>The DEMO server the login view dials (AgLoginView.SetActionDemo: http://m.demo-server.example).</summary>
        public const string DemoHost = "m.demo-server.example";

        /// <summary>Start as a tablet (Device.Idiom Tablet: list in the flyout, map in the detail).</summary>
        public bool Tablet { get; set; }

        /// <summary>Held in landscape; null: a tablet in landscape, a phone in portrait.</summary>
        public bool? Landscape { get; set; }

        /// <summary>
        /// The app's files folder (Context.FilesDir: settings). Its parent is the app's own folder (/data/data/&lt;package&gt;:
        /// the push token in no_backup/, the phone's sdcard/ beside it), so give &lt;fresh folder&gt;/files for a fresh
        /// install. Null keeps the stand-in's default.
        /// </summary>
        public string DataDir { get; set; }

        /// <summary>Hosts file entries: host name -> "127.0.0.1:port".</summary>
        public IDictionary<string, string> Hosts { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The phone's GPS fix; null keeps the stand-in's.</summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public double? Accuracy { get; set; }

        /// <summary>Package names of other apps on the phone (navigators, taxi apps).</summary>
        public IList<string> InstalledPackages { get; } = new List<string>();

        /// <summary>When set, the app is launched by tapping a notification with this title and body.</summary>
        public string NotificationTitle { get; set; }
        public string NotificationBody { get; set; }

        /// <summary>Maps the DEMO server's host to target ("127.0.0.1:5000").</summary>
        public PhoneOptions MapDemo(string target)
        {
            Hosts[DemoHost] = target;
            return this;
        }

        public PhoneOptions MapHost(string host, string target)
        {
            Hosts[host] = target;
            return this;
        }
    }
}
