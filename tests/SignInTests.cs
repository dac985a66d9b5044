/*
 * Drives the sign-in page from a fresh install: the first screen, the alert for empty fields, a
 * real login, a wrong password and the demo button. app.Requests counts the stub server's requests
 * to a path, so a count taken before an action shows how many that action sent. Launch with
 * freshInstall false restarts over the data already stored, which is how the test checks what was
 * saved.
 */
using System;
using System.IO;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>J1 start and J2 sign-in, through MainActivity as the launcher starts it.</summary>
    [Collection("app")]
    public class SignInTests
    {
        private readonly AppFixture app;
        public SignInTests(AppFixture app) => this.app = app;

        [Fact]
        public void FirstStartShowsSignInPageWithVersion()
        {
            var phone = app.Launch();
            var screen = phone.Screen();
            Assert.Contains("Version 3.1.0", screen);
            Assert.Contains("[DEMO]", screen);
            Assert.Contains("[LOG IN]", screen);
        }

        [Fact]
        public void EmptyFieldsShowAccountDataNotFilled()
        {
            var phone = app.Launch();
            phone.Tap("LOG IN");
            Assert.Contains("Account data not filled", phone.Screen());
            phone.Tap("OK");
        }

        [Fact]
        public void LoginOpensCarListAndIsRemembered()
        {
            var phone = app.Launch();
            int logins = app.Requests("/ApiMobile/Login");
            app.SignIn("demo", "demo");
            Assert.True(phone.WaitFor("Northern Logistics", AppFixture.Wait), phone.Screen());
            Assert.Contains("Trucks", phone.Screen());
            // One sign-in must send exactly one Login request.
            Assert.Equal(logins + 1, app.Requests("/ApiMobile/Login"));

            app.SignOut();
            var screen = phone.Screen();
            // After sign-out the login and server address fields still hold the values used to
            // sign in.
            Assert.Contains("<Login>: demo", screen);
            Assert.Contains("<Server address>: " + app.Server.Url, screen);
        }

        [Fact]
        public void WrongPasswordShowsServerMessageAndClearsSavedPassword()
        {
            var phone = app.Launch();
            app.SignIn("demo", "demo");
            Assert.True(phone.WaitFor("Northern Logistics", AppFixture.Wait), phone.Screen());
            app.SignOut();

            app.SignIn("demo", "wrong");
            Assert.True(phone.WaitFor("alert: Error", AppFixture.Wait), phone.Screen());
            Assert.Contains("password", phone.Screen(), StringComparison.OrdinalIgnoreCase);
            phone.Tap("OK");

            // A restart keeps the stored data. The password field must now be empty because the
            // refused login cleared the password saved by the first sign-in.
            app.Launch(freshInstall: false);
            // Appending "\n" lets "<Password>: \n" match even when that field is the last line of
            // the dump; "\r" is removed first.
            Assert.Contains("<Password>: \n", phone.Screen().Replace("\r", "") + "\n");
        }

        [Fact]
        public void DemoSignsInThroughTheHostSetting()
        {
            var phone = app.Launch();
            phone.Tap("DEMO");
            Assert.True(phone.WaitFor("Northern Logistics", AppFixture.Wait), phone.Screen());
        }
    }
}
