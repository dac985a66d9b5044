using System;
using System.IO;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Platform.Android;
using DeviceStandIn;
using StubServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoGRAPHMobile.Tests
{
    /// <summary>
    /// One app per process (Forms is static): every test shares the server replacement, started in-process
    /// on a free loopback port, and the phone stand-in, relaunched by each test as the user starts the app.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        public RunningServer Server { get; }
        public Phone Phone { get; private set; }

        public AppFixture()
        {
            Server = ServerHost.Start("http://127.0.0.1:0");
            DataRoot = Directory.CreateTempSubdirectory("agm-phone-").FullName;
        }

        /// <summary>The app's own folder for this run (the phone's /data/data/&lt;package&gt;), made fresh under the temporary folder.</summary>
        public string DataRoot { get; }

        public string HostPort => new Uri(Server.Url).Authority;

        /// <summary>Starts the app from the launcher; a fresh install first wipes the app's data (the sign-in is left first).</summary>
        public Phone Launch(bool freshInstall = true, Action<PhoneOptions> configure = null)
        {
            if (Phone != null && freshInstall)
                SignOut();
            if (freshInstall && Directory.Exists(DataRoot))
                Directory.Delete(DataRoot, true);
            var options = new PhoneOptions { DataDir = Path.Combine(DataRoot, "files") }.MapDemo(HostPort);
            configure?.Invoke(options);
            Phone = Phone.Start(options);
            return Phone;
        }

        /// <summary>Closes what is open on top (alerts, popups) and leaves the main page through the menu, as a user signs out.</summary>
        public void SignOut()
        {
            Headless.Run(() => { foreach (var dialog in Headless.Dialogs.ToList()) dialog.Cancel(); });
            while (Headless.Run(() => PopupNavigation.Instance.PopupStack.Count > 0))
                Phone.Back();
            if (Headless.Run(() => Xamarin.Forms.Application.Current?.MainPage is Xamarin.Forms.FlyoutPage))
            {
                Phone.Menu();
                Phone.Tap("SIGN OUT");
                Assert.True(Phone.WaitFor("[LOG IN]", Wait), Phone.Screen());
            }
        }

        /// <summary>LOGIN with the typed login, password and this server's address.</summary>
        public void SignIn(string login, string password, string server = null)
        {
            Phone.Type("Login", login);
            Phone.Type("Password", password);
            Phone.Type("Server address", server ?? Server.Url);
            Phone.Tap("LOG IN");
        }

        /// <summary>A fresh install signed in with DEMO, on the first organisation's car list; then taps these rows in turn.</summary>
        public Phone LaunchDemo(params string[] taps)
        {
            var phone = Launch();
            phone.Tap("DEMO");
            Assert.True(phone.WaitFor("Northern Logistics", Wait), phone.Screen());
            foreach (var text in taps)
                phone.Tap(text);
            return phone;
        }

        /// <summary>
        /// Back to a one-day interval through the menu: the chosen mode also lives in the app's memory, which a
        /// reinstall inside this one process does not clear.
        /// </summary>
        public void BackToOneDay()
        {
            for (int i = 0; i < 9 && Headless.Run(() => PopupNavigation.Instance.PopupStack.Count > 0
                || (Xamarin.Forms.Application.Current?.MainPage as Xamarin.Forms.FlyoutPage)?.Detail.Navigation.NavigationStack.Count > 1); i++)
                Phone.Back();
            if (!Headless.Run(() => Xamarin.Forms.Application.Current?.MainPage is Xamarin.Forms.FlyoutPage))
                return;
            Phone.Menu();
            if (Phone.Screen().Contains("One day (off)"))
                Phone.Tap("One day");
            Phone.Back();
        }

        /// <summary>How many requests the server has answered on this path ("/ApiMobile/Find").</summary>
        public int Requests(string path) => Server.State.Requests.Count(r => r.Split(' ')[1] == path);

        /// <summary>Polls a condition on the server's or the phone's state for up to Wait.</summary>
        public static bool Eventually(Func<bool> condition)
        {
            var end = DateTime.UtcNow + Wait;
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                System.Threading.Thread.Sleep(100);
            }
            return true;
        }

        public void Dispose() => Server.StopAsync().Wait();
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
