using System.Diagnostics;
using System.IO;
using DeviceStandIn;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J2: login, password and server are kept across a restart of the phone's process, and a cold start signs in by itself.</summary>
    [Collection("app")]
    public class AutoStartTests
    {
        private readonly AppFixture app;
        public AutoStartTests(AppFixture app) => this.app = app;

        /// <summary>Runs the phone's console program as its own process (a cold start of the app) with these commands.</summary>
        private string RunPhone(string dataDir, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", $"\"{typeof(Phone).Assembly.Location}\" --data \"{dataDir}\" --host m.demo-server.example={app.HostPort}")
            { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            using var process = Process.Start(start);
            foreach (var command in commands)
                process.StandardInput.WriteLine(command);
            process.StandardInput.WriteLine("quit");
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit(60000);
            return output;
        }

        [Fact]
        public void ColdStartWithSavedLoginSignsInByItself()
        {
            var data = Directory.CreateTempSubdirectory().FullName;
            var first = RunPhone(data, "type Login demo", "type Password demo", "type Server " + app.Server.Url, "tap LOG IN", "wait Trucks");
            Assert.Contains("Trucks", first);

            var second = RunPhone(data, "wait Trucks");
            Assert.DoesNotContain("did not appear", second);
            Assert.Contains("[Northern Logistics]", second);
        }
    }
}
