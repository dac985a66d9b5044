// Stands in for the phone: starts the app as the launcher does (the manifest's launcher activity on the
// headless Android stand-in), shows its screen as text and lets a user (the console, or a test) tap,
// type, swipe, press back, open the menu, long-tap the map and receive SMS and pushes.
// One app per process: Start may be called again, which relaunches the activity (a new App on the same
// Forms state), as reopening the app from the launcher does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using XamarinCustomRenderers;

namespace DeviceStandIn
{
    public class Phone
    {
        private static readonly object StartLock = new object();
        private static Phone _phone;

        private int _outsideSeen;
        private int _errorsSeen;

        /// <summary>Longest wait for the screen to settle after a command while it shows a loading indicator.</summary>
        public TimeSpan BusyTimeout { get; set; } = TimeSpan.FromSeconds(30);

        public PhoneOptions Options { get; private set; }

        private Phone()
        {
        }

        /// <summary>
        /// Sets the phone up (tablet, data folder, hosts, GPS, installed apps) and launches the app, or, when
        /// the app already runs in this process, launches its activity again (a new App that reads the saved
        /// settings). Returns when the first screen has settled.
        /// </summary>
        public static Phone Start(PhoneOptions options = null)
        {
            options = options ?? new PhoneOptions();
            lock (StartLock)
            {
                _phone = _phone ?? new Phone();
                _phone.Launch(options);
                return _phone;
            }
        }

        private void Launch(PhoneOptions options)
        {
            Options = options;
            Headless.IsTablet = options.Tablet;
            if (options.DataDir != null)
            {
                Headless.DataDir = Path.GetFullPath(options.DataDir);
                Directory.CreateDirectory(Headless.DataDir);
            }
            foreach (var host in options.Hosts)
                Headless.MapHost(host.Key, host.Value);
            if (options.Latitude.HasValue)
                Headless.Latitude = options.Latitude.Value;
            if (options.Longitude.HasValue)
                Headless.Longitude = options.Longitude.Value;
            if (options.Accuracy.HasValue)
                Headless.Accuracy = options.Accuracy.Value;
            foreach (var package in options.InstalledPackages)
                Headless.InstalledPackages.Add(package);

            Intent intent = null;
            if (options.NotificationTitle != null || options.NotificationBody != null)
            {
                // A tap on the notification: the launcher intent carrying the push message.
                intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher)
                    .PutExtras(Headless.PushBundle(options.NotificationTitle, options.NotificationBody));
            }
            // Held in landscape or portrait (a tablet shows its list beside the map in landscape).
            var rotation = options.Landscape ?? options.Tablet ? SurfaceOrientation.Rotation90 : SurfaceOrientation.Rotation0;
            if (Headless.CurrentActivity != null && Headless.Rotation != rotation)
                Headless.Rotate(rotation);
            Headless.Launch(intent);
            // Forms can only be turned once started (Device.Info).
            if (Headless.Rotation != rotation)
                Headless.Rotate(rotation);
            Settle();
        }

        /// <summary>The screen as text, then what happened outside the app (intents, toasts, notifications) and the errors since the last look.</summary>
        public string Screen() => Render(true);

        /// <summary>What Android showed outside the app so far: started intents, toasts, notifications, ringtones.</summary>
        public IReadOnlyList<string> Outside => Headless.Outside;

        /// <summary>Taps the thing shown with this text (exact text first, then any text containing it, ignoring case).</summary>
        public void Tap(string text)
        {
            Headless.Run(() =>
            {
                var model = ScreenReader.Read();
                foreach (var part in Candidates(model, text, p => true))
                {
                    var action = Touch.TapAction(part);
                    if (action != null)
                    {
                        action();
                        return;
                    }
                }
                throw new InvalidOperationException(Matches(model, text) ? "Nothing to tap at '" + text + "'" : "No '" + text + "' on the screen");
            });
            Settle();
        }

        /// <summary>
        /// Types text into the field named field (its placeholder, x:Name, AutomationId or the label before it;
        /// "search" is the toolbar's search box; a prompt's field is "answer"; with one field on the screen,
        /// any name). An Entry then gets Completed, a date or time picker gets the date or time.
        /// </summary>
        public void Type(string field, string text)
        {
            Headless.Run(() =>
            {
                var model = ScreenReader.Read();
                var fields = model.Parts.Where(p => p.IsField).ToList();
                var part = Pick(fields, field, p => p.FieldNames)
                    ?? (fields.Count == 1 ? fields[0] : null)
                    ?? throw new InvalidOperationException("No field '" + field + "' on the screen");
                Fill(part, text);
            });
            Settle();
        }

        /// <summary>Whether a field with exactly this name (ignoring case) is on the screen.</summary>
        internal bool HasField(string name) => Headless.Run(() =>
            ScreenReader.Read().Parts.Where(p => p.IsField).Any(p => p.FieldNames.Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase))));

        private static void Fill(Part part, string text)
        {
            if (part.SearchView != null)
            {
                SearchBox.Type(part.SearchView, text);
                return;
            }
            if (part.Dialog != null)
            {
                part.Dialog.Answer(text);
                return;
            }
            switch (part.Element)
            {
                case VisualElement visual when !visual.IsEnabled:
                    throw new InvalidOperationException("The field is disabled");
                case Entry entry:
                    entry.Text = text;
                    ((IEntryController)entry).SendCompleted();
                    return;
                case EntryCell cell:
                    cell.Text = text;
                    ((IEntryCellController)cell).SendCompleted();
                    return;
                case DatePicker date:
                    date.Date = ParseDate(text, date.Format).Date;
                    return;
                case TimePicker time:
                    time.Time = ParseDate(text, time.Format).TimeOfDay;
                    return;
                default:
                    throw new InvalidOperationException("Cannot type there");
            }
        }

        /// <summary>A date or time as typed: in the picker's format, the phone's, or a common one (13.12.2026, 2026-12-13, 10:30).</summary>
        private static DateTime ParseDate(string text, string format)
        {
            text = (text ?? "").Trim();
            var formats = new List<string> { "dd.MM.yyyy", "d.M.yyyy", "yyyy-MM-dd", "dd.MM.yyyy HH:mm", "yyyy-MM-dd HH:mm", "HH:mm", "H:mm" };
            if (!string.IsNullOrEmpty(format) && format.Length > 1)
                formats.Insert(0, format);
            if (DateTime.TryParseExact(text, formats.ToArray(), CultureInfo.CurrentCulture, DateTimeStyles.None, out var exact))
                return exact;
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var local))
                return local;
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>Drags the row holding text to the left (opens its buttons) or to the right.</summary>
        public void Swipe(string rowText, bool left)
        {
            Headless.Run(() =>
            {
                var model = ScreenReader.Read();
                var part = Candidates(model, rowText, p => p.Row != null).FirstOrDefault()
                    ?? throw new InvalidOperationException("No row '" + rowText + "' on the screen");
                Touch.Swipe(part.Row, left);
            });
            Settle();
        }

        /// <summary>The back key: cancels an alert, closes a popup (unless it refuses), else the activity's back.</summary>
        public void Back()
        {
            var popupHandled = Headless.Run(() =>
                Headless.Dialogs.Count == 0 && Rg.Plugins.Popup.Popup.SendBackPressed());
            if (!popupHandled)
                Headless.Back();
            Settle();
        }

        /// <summary>Opens the flyout menu (the hamburger button or an edge swipe).</summary>
        public void Menu()
        {
            Headless.Run(() =>
            {
                var page = Application.Current?.MainPage;
                var flyout = page as FlyoutPage ?? page?.Descendants().OfType<FlyoutPage>().FirstOrDefault()
                    ?? throw new InvalidOperationException("No menu on this screen");
                flyout.IsPresented = true;
            });
            Settle();
        }

        /// <summary>A long press on the map at lat, lng: the map page's script calls the app with AgMapLongTap.</summary>
        public void LongTap(double lat, double lng)
        {
            Headless.Run(() =>
            {
                var map = ScreenReader.Read().Parts.Select(p => p.Element).OfType<HybridWebView>().FirstOrDefault()
                    ?? throw new InvalidOperationException("No map on the screen");
                map.InvokeAction(string.Format(CultureInfo.InvariantCulture,
                    "{{\"action\":\"AgMapLongTap\",\"Lat\":{0},\"Lng\":{1}}}", lat, lng));
            });
            Settle();
        }

        /// <summary>An SMS arrives (the first line of a login code SMS is the code).</summary>
        public void Sms(string text) => Sms(text, "SMS");

        public void Sms(string text, string sender)
        {
            Headless.ReceiveSms(sender, text);
            Settle();
        }

        /// <summary>A push message arrives at the app's messaging service.</summary>
        public void Push(string title, string body)
        {
            Headless.ReceivePush(title, body);
            Settle();
        }

        /// <summary>Pulls the list on the screen down (pull to refresh).</summary>
        public void Pull()
        {
            Headless.Run(() =>
            {
                var list = ScreenReader.Read().Parts.Select(p => p.Row?.List ?? p.Element as ListView)
                    .FirstOrDefault(l => l != null && l.IsPullToRefreshEnabled && l.IsEnabled)
                    ?? throw new InvalidOperationException("No list to pull on the screen");
                list.SendRefreshing();
            });
            Settle();
        }

        /// <summary>Waits until the screen (or a line shown outside the app since the last look) contains text.</summary>
        public bool WaitFor(string text, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                if (Render(false).Contains(text))
                {
                    Settle();
                    return true;
                }
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(50);
            }
        }

        private string Render(bool markSeen)
        {
            return Headless.Run(() =>
            {
                var text = new StringBuilder(ScreenReader.Read().Text);
                var outside = Headless.Outside;
                var errors = Headless.Errors;
                for (int i = Math.Min(_outsideSeen, outside.Count); i < outside.Count; i++)
                    text.AppendLine().Append("  » ").Append(outside[i]);
                for (int i = Math.Min(_errorsSeen, errors.Count); i < errors.Count; i++)
                    text.AppendLine().Append("  ! ").Append(errors[i].GetType().Name).Append(": ").Append(errors[i].Message);
                if (markSeen)
                {
                    _outsideSeen = outside.Count;
                    _errorsSeen = errors.Count;
                }
                return text.ToString();
            });
        }

        /// <summary>
        /// Waits for the app to finish reacting: the screen unchanged for a moment and no loading indicator
        /// (work on other threads, such as server calls, ends that way); gives up after a while.
        /// </summary>
        private void Settle()
        {
            var start = DateTime.UtcNow;
            string last = null;
            var quietSince = DateTime.UtcNow;
            while (true)
            {
                Thread.Sleep(50);
                var (text, busy) = Headless.Run(() =>
                {
                    var model = ScreenReader.Read();
                    return (model.Text + "\n" + Headless.Dialogs.Count + "\n" + Headless.Outside.Count, model.Busy);
                });
                var now = DateTime.UtcNow;
                if (text != last || busy)
                    quietSince = now;
                last = text;
                if (now - quietSince >= TimeSpan.FromMilliseconds(300))
                    return;
                if (now - start > (busy ? BusyTimeout : TimeSpan.FromSeconds(5)))
                    return;
            }
        }

        /// <summary>The parts matching text, best first: exact text, then the same ignoring case, then containing it.</summary>
        private static IEnumerable<Part> Candidates(ScreenModel model, string text, Func<Part, bool> filter)
        {
            var parts = model.Parts.Where(filter).ToList();
            var wanted = (text ?? "").Trim();
            var seen = new HashSet<Part>();
            IEnumerable<Part> Take(Func<string, bool> match)
            {
                foreach (var p in parts)
                    if ((match(p.Text) || p.Keys.Any(match)) && seen.Add(p))
                        yield return p;
            }
            foreach (var p in Take(s => s == wanted)) yield return p;
            foreach (var p in Take(s => string.Equals(s, wanted, StringComparison.OrdinalIgnoreCase))) yield return p;
            foreach (var p in Take(s => s != null && s.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0)) yield return p;
            // A whole row's line ("Car 1 | A123BC").
            foreach (var line in model.Lines)
                if (line.Text.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0)
                    foreach (var p in line.Parts.Where(filter))
                        if (seen.Add(p))
                            yield return p;
        }

        private static bool Matches(ScreenModel model, string text) => Candidates(model, text, p => true).Any();

        private static Part Pick(List<Part> parts, string name, Func<Part, IEnumerable<string>> names)
        {
            var wanted = (name ?? "").Trim();
            return parts.FirstOrDefault(p => names(p).Any(n => n == wanted))
                ?? parts.FirstOrDefault(p => names(p).Any(n => string.Equals(n, wanted, StringComparison.OrdinalIgnoreCase)))
                ?? parts.FirstOrDefault(p => names(p).Any(n => n.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0));
        }
    }
}
