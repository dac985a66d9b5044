/*
 * Signs in with logins that need a second factor, then gives the app the code that the stub server
 * recorded, as an SMS or as a push. LastCode returns the newest message text for a login, and the
 * code is that text's first line. The popup must show the code once the message arrives, and OK
 * must finish sign-in.
 */
using System.Linq;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J3: two-factor sign-in; the server prints the code as the SMS or push would carry it.</summary>
    [Collection("app")]
    public class TwoFactorTests
    {
        private readonly AppFixture app;
        public TwoFactorTests(AppFixture app) => this.app = app;

        /// <summary>
        /// Last picks the newest message, because each sign-in adds one and only the newest matches
        /// the open popup.
        /// </summary>
        private string LastCode(string login) => app.Server.State.TwoFactorMessages.Last(m => m.Login == login).Text;

        [Fact]
        public void SmsCodeFillsThePopupThroughTheConsentPathAndSignsIn()
        {
            var phone = app.Launch();
            app.SignIn("dispatcher", "dispatcher");
            Assert.True(phone.WaitFor("Two-factor authentication", AppFixture.Wait), phone.Screen());

            phone.Sms(LastCode("dispatcher"));
            var code = LastCode("dispatcher").Split('\n')[0];
            // The popup's code field must show the first line of the SMS, matched as ": " followed
            // by the code.
            Assert.True(phone.WaitFor(": " + code, AppFixture.Wait), phone.Screen());
            phone.Tap("OK");
            Assert.True(phone.WaitFor("Northern Logistics", AppFixture.Wait), phone.Screen());
        }

        [Fact]
        public void WrongCodeIsRefusedAndCancelReturnsToSignIn()
        {
            var phone = app.Launch();
            app.SignIn("dispatcher", "dispatcher");
            Assert.True(phone.WaitFor("Two-factor authentication", AppFixture.Wait), phone.Screen());
            // Types whichever of 000000 and 111111 differs from the real code, so the entered code
            // is always wrong.
            phone.Type("code", "000000" == LastCode("dispatcher").Split('\n')[0] ? "111111" : "000000");
            phone.Tap("OK");
            Assert.True(phone.WaitFor("alert: Error", AppFixture.Wait), phone.Screen());
            phone.Tap("OK");

            app.SignIn("dispatcher", "dispatcher");
            Assert.True(phone.WaitFor("Two-factor authentication", AppFixture.Wait), phone.Screen());
            // Signing in again reopens the popup; Cancel must return to the sign-in page.
            phone.Tap("CANCEL");
            Assert.Contains("[LOG IN]", phone.Screen());
        }

        [Fact]
        public void PushCodeFillsThePopup()
        {
            var phone = app.Launch();
            app.SignIn("manager", "manager");
            Assert.True(phone.WaitFor("Two-factor authentication", AppFixture.Wait), phone.Screen());
            var push = app.Server.State.TwoFactorMessages.Last(m => m.Login == "manager");
            phone.Push(push.Title, push.Text);
            // The push sends the recorded title and text; the popup must show the Code recorded
            // with that message.
            Assert.True(phone.WaitFor(": " + push.Code, AppFixture.Wait), phone.Screen());
            phone.Tap("OK");
            Assert.True(phone.WaitFor("≡", AppFixture.Wait), phone.Screen());
        }
    }
}
