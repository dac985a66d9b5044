/*
 * Keeps one connection of the ASP.NET SignalR client to "{domain}/signalr" open for a user and
 * sends the organisation login through the "messagingHub" proxy. The constructor sets the org and
 * market headers, creates the proxy and starts connecting on a worker thread; the Closed handler
 * starts again unless Disconnect has set IsDisconnect. UserLogin updates the org header and stores
 * a HubConnectionUserLogin, which the StateChanged handler sends again on each change to
 * Connected. Connect and disconnect results come back as tasks that never fault, and their
 * continuations log on the scheduler captured at construction.
 */
using System;
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Server;
using Microsoft.AspNet.SignalR.Client;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AutoGRAPHMobile.SignalR
{
    internal class HubConnectionControl : IHubConnectionControl
    {
        /// <summary>
        /// Carries only the error state inherited from BaseServerResult; it is the result type of
        /// both the connect and the disconnect tasks.
        /// </summary>
        class ResultConnectSignalr : BaseServerResult
        {
            public ResultConnectSignalr() { }
        }

        /// <summary>
        /// Disconnect sets this so the Closed handler stops reconnecting; nothing resets it, so the
        /// instance is not reconnected after Disconnect.
        /// </summary>
        private bool IsDisconnect;
        /// <summary>
        /// Only the first failed connect is logged; after that it stays false and later connect
        /// errors are dropped.
        /// </summary>
        private bool IsGlobalError = true;
        private int _userId;
        private string _userLogin;
        private string _userName;
        private string _domain;
        private string _hardwareId;
        private HubConnection connection;
        private IHubProxy messagingHub;
        private HubConnectionUserLogin hubConnectionUserLogin;
        private TaskScheduler uiTaskScheduler;

        internal HubConnectionControl(string domain, int userId, string userLogin, string userName, string hardwareId)
        {
            _userId = userId;
            _userLogin = userLogin;
            _userName = userName;
            _domain = domain;
            _hardwareId = hardwareId;

            var url = string.Format("{0}/signalr", domain);
            // Must run on a thread with a synchronization context;
            // FromCurrentSynchronizationContext throws InvalidOperationException when there is
            // none.
            uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            connection = new HubConnection(url);

            // Until UserLogin supplies an organisation, requests carry the NO_AG_ORGID value next
            // to the market type header.
            SetHubConnectionHeaders(connection, RequestBuilder.NO_AG_ORGID);
            messagingHub = connection.CreateHubProxy("messagingHub");
            ConnectSignalr();

            connection.StateChanged += delegate (StateChange obj)
            {
                // Before UserLogin has been called there is no login to send, so reaching
                // Connected does nothing.
                if (obj.NewState == ConnectionState.Connected && hubConnectionUserLogin != null)
                {
                    hubConnectionUserLogin.UserLogin();
                }
            };
            connection.Closed += delegate
            {
                // Closed fires when the connection is lost or stopped. Without this flag the Stop
                // inside Disconnect would start a new connection.
                if (!IsDisconnect)
                    ConnectSignalr();
            };
            connection.Error += delegate (Exception exp)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var text = string.Format("SignalR error: {0}", exp.Message);
                    App.LoggingService.Error(text);
                });
            };
        }

        private void ConnectSignalr()
        {
            // antecedent.Result never throws, because SignalRConnectTask always completes its task
            // with a result and stores failures in it.
            SignalRConnectTask(connection).ContinueWith(antecedent =>
            {
                var res = antecedent.Result;
                if (res != null && res.IsError && IsGlobalError)
                {
                    IsGlobalError = false;
                    var text = string.Format("SignalR connect: {0}", res.StrError);
                    App.LoggingService.Error(text);
                }
            }, uiTaskScheduler);
        }

        /// <summary>
        /// Runs the blocking Start on its own thread and returns a task completed through tcs. An
        /// exception becomes InitError on the result, so the task never faults.
        /// </summary>
        private Task<ResultConnectSignalr> SignalRConnectTask(HubConnection _connection)
        {
            var tcs = new TaskCompletionSource<ResultConnectSignalr>();
            Thread thread = new Thread(() =>
            {
                ResultConnectSignalr result = new ResultConnectSignalr();
                try
                {
                    // The one-second wait comes before every attempt, including each restart from
                    // the Closed handler, which keeps repeated closures from restarting in a tight
                    // loop.
                    Thread.Sleep(1000);
                    // GetAwaiter().GetResult() blocks and rethrows the original exception rather
                    // than an AggregateException, so exc.Message is the real cause.
                    _connection.Start().GetAwaiter().GetResult();
                }
                catch (Exception exc)
                {
                    // Обработка исключения
                    result.InitError(exc.Message);
                }
                // Задаем результат
                tcs.SetResult(result);
            });
            thread.Start();

            // Возвращаем задачу
            return tcs.Task;
        }

        /// <summary>
        /// Compares against the last login actually sent, so calling UserLogin(5) twice while
        /// disconnected builds the login object twice, because EqualsId only matches after a send.
        /// When not connected, the StateChanged handler sends the login later.
        /// </summary>
        public void UserLogin(int idorg)
        {
            if (hubConnectionUserLogin == null || !hubConnectionUserLogin.EqualsId(idorg))
            {
                SetHubConnectionHeaders(connection, idorg);
                // The offset is read once here and reused for every resend after a reconnect.
                var utcOffSet = AgmUtility.GetOffsetUtcMin();
                hubConnectionUserLogin = new HubConnectionUserLogin(idorg, _userId, _userLogin, _userName, utcOffSet, _hardwareId, messagingHub);
                if (connection.State == ConnectionState.Connected)
                    hubConnectionUserLogin.UserLogin();
            }
        }

        /// <summary>
        /// The flag is set before stopping, so the Closed event raised by Stop does not start a new
        /// connection.
        /// </summary>
        public void Disconnect()
        {
            IsDisconnect = true;
            SignalRDisconnectTask(connection).ContinueWith(antecedent =>
            {
                var res = antecedent.Result;
                if (res != null && res.IsError)
                {
                    var text = string.Format("SignalR disconnect: {0}", res.StrError);
                    App.LoggingService.Error(text);
                }
            }, uiTaskScheduler);
        }

        private Task<ResultConnectSignalr> SignalRDisconnectTask(HubConnection _connection)
        {
            var tcs = new TaskCompletionSource<ResultConnectSignalr>();
            Thread thread = new Thread(() =>
            {
                ResultConnectSignalr result = new ResultConnectSignalr();
                try
                {
                    Thread.Sleep(200);
                    _connection.Stop();
                }
                catch (Exception exc)
                {
                    // Обработка исключения
                    result.InitError(exc.Message);
                }
                // Задаем результат
                tcs.SetResult(result);
            });
            thread.Start();

            // Возвращаем задачу
            return tcs.Task;
        }

        private void SetHubConnectionHeaders(HubConnection _connection, int balancerOrgId)
        {
            if (_connection != null)
            {
                EditHeaderKey(_connection.Headers, RequestBuilder.AG_ORGID, balancerOrgId.ToString());
                EditHeaderKey(_connection.Headers, RequestBuilder.AG_MARKET_TYPE, RequestBuilder.StrMarketType);
            }
        }

        /// <summary>
        /// IDictionary.Add throws for a key that already exists, so an existing header is replaced
        /// through the indexer; a new org id overwrites the old one.
        /// </summary>
        private void EditHeaderKey(System.Collections.Generic.IDictionary<string, string> headers, string key, string value)
        {
            if (headers.ContainsKey(key))
                headers[key] = value;
            else
                headers.Add(key, value);
        }

        /// <summary>
        /// HubConnectionService uses this identity to decide whether to keep this control; the
        /// hardware id is not compared.
        /// </summary>
        public bool Equals(string domain, int userId, string userLogin, string userName)
        {
            return _domain == domain && userId == _userId && _userLogin == userLogin && _userName == userName;
        }
    }
}
