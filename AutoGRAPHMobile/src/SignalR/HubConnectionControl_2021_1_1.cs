/*
 * Keeps one ASP.NET Core SignalR connection to "{domain}/signalr/messagingHub" for a user and
 * sends the organisation login over it. The constructor builds the connection with automatic
 * reconnect at a fixed five-second delay, then repeats StartAsync until it connects or is
 * cancelled. After the first successful start and after each automatic reconnect, the current
 * HubConnectionUserLogin_2021_1_1, if there is one, is sent again. Disconnect cancels the shared
 * token, which ends the start loop and skips the connect continuation, and then stops the
 * connection.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Server;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AutoGRAPHMobile.SignalR
{
    internal class HubConnectionControl_2021_1_1 : IHubConnectionControl
    {
        /// <summary>
        /// Returns the same delay for every attempt and never null, so automatic reconnection keeps
        /// retrying with no limit.
        /// </summary>
        private class RetryPolicy : IRetryPolicy
        {
            /// <summary>
            /// SignalRConnectTask also uses this as the pause between failed first starts.
            /// </summary>
            internal static readonly TimeSpan Delay = TimeSpan.FromSeconds(5);

            public TimeSpan? NextRetryDelay(RetryContext retryContext)
            {
                return Delay;
            }
        }

        private int _userId;
        private string _userLogin;
        private string _userName;
        private string _domain;
        private string _hardwareId;
        private HubConnection _connection;
        private HubConnectionUserLogin_2021_1_1 _hubConnectionUserLogin;
        private TaskScheduler _uiTaskScheduler;
        /// <summary>
        /// Shared by the start loop, its continuation and Disconnect; cancelling it is the only way
        /// the loop ends without connecting.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        internal HubConnectionControl_2021_1_1(string domain, int userId, string userLogin, string userName, string hardwareId)
        {
            _userId = userId;
            _userLogin = userLogin;
            _userName = userName;
            _domain = domain;
            _hardwareId = hardwareId;
            _uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            var url = $"{domain}/signalr/messagingHub";
            _connection = new HubConnectionBuilder()
                .WithUrl(url)
                .WithAutomaticReconnect(new RetryPolicy())
                .Build();
            // A reconnected client gets a new connection id, so the login is sent again; the
            // handler posts to the main thread and returns at once.
            _connection.Reconnected += error =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.LoggingService.Info($"SignalR 2021_1_1 - Reconnected");
                    _hubConnectionUserLogin?.UserLogin();
                });
                return Task.CompletedTask;
            };
            // No restart happens here; recovery depends on the automatic-reconnect policy and the
            // first start loop.
            _connection.Closed += error =>
            {
                return Task.CompletedTask;
            };

            App.LoggingService.Info($"SignalR 2021_1_1 - Start");
            // The continuation runs on the UI scheduler and does not run if Disconnect cancels the
            // token first. res.Result never throws, because SignalRConnectTask catches every
            // exception.
            SignalRConnectTask(_connection, _cancellationTokenSource.Token).ContinueWith(res =>
            {
                if (res.Result.IsError)
                {
                    App.LoggingService.Error($"SignalRConnectTask 2021_1_1: {res.Result.StrError}");
                    return;
                }
                App.LoggingService.Info($"SignalR 2021_1_1 - Connected");
                // A login created by UserLogin while the connection was still starting is sent
                // here.
                _hubConnectionUserLogin?.UserLogin();
            }, _cancellationTokenSource.Token, TaskContinuationOptions.None, _uiTaskScheduler);
        }

        /// <summary>
        /// Example: if the first two StartAsync calls throw, each is logged and followed by a
        /// five-second wait, and the third call is made roughly ten seconds after the start plus
        /// the time of the failed attempts.
        /// </summary>
        private async Task<BaseServerResult> SignalRConnectTask(HubConnection connection, CancellationToken cancellationToken)
        {
            BaseServerResult result = new BaseServerResult();
            try
            {
                // Repeats StartAsync until connected or cancelled; a failed start is logged and
                // tried again after the reconnects' delay. Only cancellation ends the
                // loop with an error result.
                while (connection.State != HubConnectionState.Connected && !cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        await connection.StartAsync(cancellationToken);
                    }
                    catch (Exception exc) when (!cancellationToken.IsCancellationRequested)
                    {
                        App.LoggingService.Error($"SignalRConnectTask 2021_1_1: {exc.Message}");
                        // Task.Delay throws once the token is cancelled, and that exception also
                        // ends in the outer catch.
                        await Task.Delay(RetryPolicy.Delay, cancellationToken);
                    }
                }
            }
            catch (Exception exc)
            {
                result.InitError(exc.Message);
            }
            return result;
        }

        /// <summary>
        /// Cancel runs first so the start loop and its continuation stop before the connection
        /// does. StopAsync is not awaited, so the catch only sees exceptions thrown synchronously.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                _cancellationTokenSource.Cancel();
                _connection.StopAsync();
            }
            catch(Exception exc)
            {
                App.LoggingService.Error($"Disconnect signalr 2021_1_1 {exc.Message}");
            }
        }

        /// <summary>
        /// Same identity check as the ASP.NET SignalR control; the hardware id is ignored.
        /// </summary>
        public bool Equals(string domain, int userId, string userLogin, string userName)
        {
            return _domain == domain && userId == _userId && _userLogin == userLogin && _userName == userName;
        }

        /// <summary>
        /// No header is changed here; the organisation reaches the server only as an argument of
        /// the login call. When not connected, the start continuation or the Reconnected handler
        /// sends the login later.
        /// </summary>
        public void UserLogin(int idorg)
        {
            if (_hubConnectionUserLogin == null || !_hubConnectionUserLogin.EqualsId(idorg))
            {
                var utcOffSet = AgmUtility.GetOffsetUtcMin();
                _hubConnectionUserLogin = new HubConnectionUserLogin_2021_1_1(idorg, _userId, _userLogin, _userName, utcOffSet, _hardwareId, _connection);
                if (_connection.State == HubConnectionState.Connected)
                    _hubConnectionUserLogin.UserLogin();
            }
        }
    }
}
