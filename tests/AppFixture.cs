using System;
using System.IO;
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
        public const string PackageData = "/data/data/ru.melrera.AutoGRAPHDroidV3";
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        public RunningServer Server { get; }
        public Phone Phone { get; private set; }

        public AppFixture()
        {
            Server = ServerHost.Start("http://127.0.0.1:0");
        }

        public string HostPort => new Uri(Server.Url).Authority;

        /// <summary>Starts the app from the launcher; a fresh install first wipes the app's data (the sign-in is left first).</summary>
        public Phone Launch(bool freshInstall = true, Action<PhoneOptions> configure = null)
        {
            if (Phone != null && freshInstall)
                SignOut();
            if (freshInstall && Directory.Exists(DataRoot))
                Directory.Delete(DataRoot, true);
            var options = new PhoneOptions().MapDemo(HostPort);
            var dataDir = Environment.GetEnvironmentVariable("PHONE_DATA_DIR");
            if (dataDir != null)
                options.DataDir = Path.Combine(dataDir, "files");
            configure?.Invoke(options);
            Phone = Phone.Start(options);
            return Phone;
        }

        public static string DataRoot => Environment.GetEnvironmentVariable("PHONE_DATA_DIR") ?? PackageData;

        /// <summary>Leaves the main page through the menu's exit, as a user signs out.</summary>
        public void SignOut()
        {
            if (Phone.Screen().Contains("≡"))
            {
                Phone.Menu();
                Phone.Tap("SIGN OUT");
                Assert.True(Phone.WaitFor("[LOG IN]", Wait), Phone.Screen());
            }
        }

        /// <summary>LOGIN with the typed login, password and this server's address.</summary>
        public void SignIn(string login, string password)
        {
            Phone.Type("Login", login);
            Phone.Type("Password", password);
            Phone.Type("Server address", Server.Url);
            Phone.Tap("LOG IN");
        }

        public void Dispose() => Server.StopAsync().Wait();
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
