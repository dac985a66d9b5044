/*
 * Reads release notes bundled as Android assets: a plain-text note for one version and a full HTML
 * page for all versions. Each is looked up first under the current culture's folder and then under
 * en_US. InitDependency must run first, because both methods open assets through the activity it
 * stores in a static field. Any failure yields null instead of an exception.
 */
using System;
using System.IO;
using System.Text;
using Android.App;
using Android.Content.Res;
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Dependency;
using Xamarin.Forms;

namespace AGMobileBaseLibrary.Droid.Dependency
{
    public class DroidManagerWhatsNew : IManagerWhatsNew
    {
        private static Activity _activity;

        public static void InitDependency(Activity activity)
        {
            DependencyService.Register<IManagerWhatsNew, DroidManagerWhatsNew>();
            _activity = activity;
        }

        public string GetLastWhatsNew(string version)
        {
            try
            {
                // Dots become underscores, so version 1.2.3 is looked up as
                // WhatsNew/Last/<culture>/1_2_3.txt.
                version = version.Replace('.', '_');
                // The hyphen is turned into an underscore, so a culture such as de-DE maps to
                // folder de_DE, matching the en_US fallback's naming.
                var fullCulture = AgmUtility.GetCurrentCulture(true).Replace('-', '_');
                Stream stream;

                // This inner catch turns a missing localized asset into null so the en_US fallback
                // runs; if that fallback also throws, the outer catch makes the method return
                // null.
                try
                {
                    var fileName = Path.Combine("WhatsNew", "Last", fullCulture, $"{version}.txt");
                    stream = _activity.Assets.Open(fileName);
                }
                catch
                {
                    stream = null;
                }

                if (stream == null)
                {
                    var fileName = Path.Combine("WhatsNew", "Last", "en_US", $"{version}.txt");
                    stream = _activity.Assets.Open(fileName);
                }

                if (stream != null)
                {
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch { }

            return null;
        }

        public HtmlWebViewSource GetAllWhatsNewHtml()
        {
            try
            {
                var fullCulture = AgmUtility.GetCurrentCulture(true).Replace('-', '_');

                Stream stream;

                // Same two-step lookup as GetLastWhatsNew, but for the single HTML page under
                // WhatsNew/All.
                try
                {
                    var fileName = Path.Combine("WhatsNew", "All", fullCulture, "WhatsNew.html");
                    stream = _activity.Assets.Open(fileName);
                }
                catch
                {
                    stream = null;
                }

                if (stream == null)
                {
                    var fileName = Path.Combine("WhatsNew", "All", "en_US", "WhatsNew.html");
                    stream = _activity.Assets.Open(fileName);
                }


                if (stream != null)
                {
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        var html = reader.ReadToEnd();
                        // The whole file is handed to the WebView as inline HTML.
                        return new HtmlWebViewSource {  Html = html };
                    }
                }
            }
            catch { }

            return null;
        }
    }
}
