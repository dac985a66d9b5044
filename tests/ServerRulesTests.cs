/*
 * Checks three sign-in rules: a redirected sign-in, a server whose version is refused, and an SMS
 * whose first line is not a bare code. The first two start an extra web server beside the
 * fixture's own, sign in against it, and read the result from the screen. Each extra server is
 * stopped in finally, so a failed assertion does not leave it running for later tests that share
 * the fixture.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using StubServer;
using Xunit;

namespace AutoGRAPHMobile.Tests
{
    /// <summary>Rules the sign-in rests on: redirects, the oldest server version accepted, and what counts as a code.</summary>
    [Collection("app")]
    public class ServerRulesTests
    {
        private readonly AppFixture app;
        public ServerRulesTests(AppFixture app) => this.app = app;

        [Fact]
        public void RedirectedSignInUsesTheServerThatAnswered()
        {
            var builder = WebApplication.CreateBuilder();
            // Port 0 lets the operating system choose a free port; the real address is read back
            // from redirector.Urls.
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            var redirector = builder.Build();
            redirector.Run(context =>
            {
                // A first hop to a relative Location on this server, then on to the app's server.
                context.Response.StatusCode = StatusCodes.Status307TemporaryRedirect;
                // A request to /ApiMobile/Login first goes to /moved/ApiMobile/Login on this
                // server, which is a relative Location. That path starts with /moved, so rest is
                // /ApiMobile/Login, and the second hop goes to the fixture server's Url plus that
                // path.
                context.Response.Headers.Location = context.Request.Path.StartsWithSegments("/moved", out var rest)
                    ? app.Server.Url + rest : "/moved" + context.Request.Path;
                return System.Threading.Tasks.Task.CompletedTask;
            });
            // Waiting for the start means the listener is bound and Urls holds the chosen port
            // before sign-in uses it.
            redirector.StartAsync().Wait();
            try
            {
                var phone = app.Launch();
                app.SignIn("demo", "demo", redirector.Urls.First());
                Assert.True(phone.WaitFor("[Northern Logistics]", AppFixture.Wait), phone.Screen());
                phone.Menu();
                // The menu must show the fixture server's address, which is the one that finally
                // answered, not the redirector address that was typed in.
                Assert.Contains(app.Server.Url, phone.Screen());
            }
            finally { redirector.StopAsync().Wait(); }
        }

        [Fact]
        public void ServerOlderThan2016IsRefused()
        {
            // This stub reports version 2016.1.1.0, and the test expects the app to refuse it with
            // an alert that mentions "too old".
            var old = ServerHost.Start("http://127.0.0.1:0", "2016.1.1.0");
            try
            {
                var phone = app.Launch();
                app.SignIn("demo", "demo", old.Url);
                Assert.True(phone.WaitFor("alert: Error", AppFixture.Wait), phone.Screen());
                Assert.Contains("too old", phone.Screen());
            }
            finally { old.StopAsync().Wait(); }
        }

        [Fact]
        public void SmsWhoseFirstLineIsNotDigitsLeavesTheCodeEmpty()
        {
            var phone = app.Launch();
            app.SignIn("dispatcher", "dispatcher");
            Assert.True(phone.WaitFor("Two-factor authentication", AppFixture.Wait), phone.Screen());
            // Here the first line is "Code 123456", so the digits follow a word; the popup's code
            // field must stay empty.
            phone.Sms("Code 123456\nYour sign-in code.");
            Assert.DoesNotContain("123456", phone.Screen());
        }
    }
}
