/*
 * Walks the menu's About, Service provider and Support pages and checks what they show and which
 * outside intents they start. It then checks the log that Support mails. The version history is
 * compared with the first list item of the bundled English page. Send logs must attach the log
 * holding this session's sign-in, group load and page visits, and also an archive placed beside
 * it.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J9 the menu's pages (About, Service provider, Support) and J18 the log that Support mails.</summary>
    [Collection("app")]
    public class MenuPagesTests
    {
        private readonly AppFixture app;
        public MenuPagesTests(AppFixture app) => this.app = app;

        [Fact]
        public void AboutProviderAndSupportPagesShowAndCall()
        {
            var phone = app.LaunchDemo();
            phone.Menu();
            phone.Tap("ABOUT");
            Assert.Contains("- 3.1.0", phone.Screen());
            phone.Tap("Version history");
            var html = File.ReadAllText(Path.Combine(Headless.AppDir, "Assets/WhatsNew/All/en_US/WhatsNew.html"));
            // The lazy (.*?) stops at the first </li>, so only the first item's text is compared.
            Assert.Contains(Regex.Match(html, "<li>(.*?)</li>").Groups[1].Value, phone.Screen());

            phone.Back();
            phone.Back();
            phone.Menu();
            phone.Tap("SERVICE PROVIDER");
            Assert.Contains("Demo Telematics Partner", phone.Screen());
            phone.Tap("+7 800 100-00-00");
            phone.Tap("support@partner.example");
            phone.Back();
            phone.Menu();
            phone.Tap("SUPPORT");
            phone.Tap("Write an e-mail");
            // The phone tap, the mail tap and Write an e-mail make three outside records, so the
            // last three are joined and searched; the last one alone holds the vendor's support
            // address.
            var outside = string.Join("\n", phone.Outside.TakeLast(3));
            Assert.Contains("tel:+7 800 100-00-00", outside);
            Assert.Contains("mailto:support@partner.example", outside);
            Assert.Contains("support@vendor.example", phone.Outside.Last());
        }

        [Fact]
        public void SendLogsMailsTheLogOfWhatWasDoneWithItsArchives()
        {
            var phone = app.LaunchDemo("Trucks");
            phone.Back();
            phone.Menu();
            phone.Tap("SUPPORT");
            phone.Tap("Send logs");
            phone.Tap("OK");
            var mail = phone.Outside.Last();
            Assert.Contains("android.intent.action.SEND", mail);
            // The file the e-mail names, wherever the phone keeps the app's data.
            var log = Regex.Match(mail, @"file://(/[^\],]*agmlogs\.csv)").Groups[1].Value;
            var text = File.ReadAllText(log);
            Assert.Contains("GetAccount Domain: http://m.demo-server.example Login: demo", text);
            Assert.Contains("StartTaskGetCars: Gr ID: 10", text);
            Assert.Contains("SupportPage", text);

            // A fake archive in the archives folder beside the log must appear as its own
            // attachment on the next send.
            var archive = Path.Combine(Path.GetDirectoryName(log), "archives", "agmlogs.0.csv");
            Directory.CreateDirectory(Path.GetDirectoryName(archive));
            File.WriteAllText(archive, "archived");
            phone.Tap("Send logs");
            phone.Tap("OK");
            Assert.Contains("file://" + archive, phone.Outside.Last());
        }
    }
}
