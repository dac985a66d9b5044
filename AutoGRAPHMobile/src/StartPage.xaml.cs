/*
 * Runs the login screen: it hosts a brand-supplied login view, loads the account through
 * LoaderAccount and handles two-factor codes arriving by push or SMS. A login or demo request
 * calls GetAccount, which locks the button, subscribes to code messages and starts the load,
 * continuing on the UI scheduler. The continuation then does one of three things: it reports an
 * error, saves the session and opens the main page, or opens a 2FA popup. Closing that popup with
 * OK calls GetAccount again with the server's token and the typed code. Subscription flags let the
 * unsubscribe helpers run any number of times, and ctsLogin lets a newer attempt or Dispose stop
 * an older continuation from running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Classes.Contents;
using AutoGRAPHMobile.Classes.Notifications;
using AutoGRAPHMobile.Dependency;
using AutoGRAPHMobile.PopupPages;
using AutoGRAPHMobile.Resources;
using AutoGRAPHMobile.Server;
using AutoGRAPHMobile.SignalR;
using AutoGRAPHMobile.ViewModels;
using Plugin.DeviceInfo;
using Rg.Plugins.Popup.Extensions;
using XamarinLibrary;
using XamarinLibrary.Dependency;
using Xamarin.Forms;

namespace AutoGRAPHMobile
{
    public partial class StartPage : ContentPage, IDisposable
    {
        /// <summary>
        /// Supplies the typed credentials, receives the login and demo actions, and has its button
        /// disabled while a request is running.
        /// </summary>
        ILoginData loginData;
        /// <summary>
        /// Replaced on every GetAccount call; cancelling it stops the previous attempt's
        /// continuation, because that continuation was scheduled with this token.
        /// </summary>
        CancellationTokenSource ctsLogin = new CancellationTokenSource();
        /// <summary>
        /// Non-null while a 2FA popup is open, so later codes update that popup instead of pushing
        /// a second one.
        /// </summary>
        TwoFaPage dialog2fa;

        /// <summary>
        /// Progress&lt;T&gt; captures the synchronization context at construction, so
        /// ProgressChanged is raised on the UI thread and may touch vwLoading directly.
        /// </summary>
        readonly Progress<DownloadBytesProgress> progressReporter = new Progress<DownloadBytesProgress>();

        /// <summary>
        /// May be null where no implementation is registered, hence the null-conditional Start and
        /// Stop calls.
        /// </summary>
        readonly ISmsOneTimeCodeReceiver smsOneTimeCodeReceiver = DependencyService.Get<ISmsOneTimeCodeReceiver>();
        /// <summary>
        /// Tracks whether the push and SMS MessagingCenter subscriptions are active, so each
        /// Unsubscribe helper acts only once per subscription.
        /// </summary>
        bool _isSubscribePushNotification = false;
        bool _isSubscribeSmsNotification = false;

        public StartPage ()
        {
            InitializeComponent();


            this.progressReporter.ProgressChanged += this.ProgressReporter_ProgressChanged;

            loginData = App.BrandManager.GetLoginView();

            // The login view goes into column 0, row 1 of the page grid.
            gStartPage.Children.Add(loginData.GetView(), 0, 1);

            // Demo login skips the empty-field check and passes IsNoDemo as false, so no
            // credentials are saved or cleared.
            loginData.SetActionDemo((strLogin, strPassword, strDomain) =>
            {
                // Ignores the request when the main page is already active.
                if (App.IsMainPageCS())
                {
                    return;
                }
                GetAccount(strLogin, strPassword, strDomain, string.Empty, string.Empty, false);
            });

            loginData.SetActionLogin((strLogin, strPassword, strDomain) =>
            {
                if (App.IsMainPageCS())
                {
                    return;
                }

                // Login, password and domain must all be non-empty before a request is sent.
                if (!string.IsNullOrEmpty(strLogin) && !string.IsNullOrEmpty(strPassword)
                   && !string.IsNullOrEmpty(strDomain))
                {
                    GetAccount(strLogin, strPassword, strDomain, string.Empty, string.Empty, true);
                }
                else
                {
                    App.LoggingService.Error("Account data not filled");
                    ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringAccountDataNotFilled,
                        AGResources.StringError);
                }

            });

            IManagerVersion managerVersion = DependencyService.Get<IManagerVersion>();
            lVersionInfo.Text = $"{AGResources.StringVersion} {managerVersion.Version}";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs every time this page is shown, including a return here after
            // leaving the main page.
            App.ClearMainPage();

            // Выход с аккаунта
            if (HubConnectionService.Disconnect())
            {
                // A true result from Disconnect counts as a logout, so the car and status image
                // dictionaries are cleared before another account loads its own.
                App.LoggingService.Info("Logout");

                ContentManager.ClearDictionaryCars();
                ContentManager.ClearDictionaryStatusIcons();
            }

            // Auto-start logs in with the values already in the login view, and only when all
            // three are filled.
            if (App.AutoStartApp())
            {
                string strLogin = loginData.GetLogin();
                string strPassword = loginData.GetPassword();
                string strDomain = loginData.GetDomain();

                if (!string.IsNullOrEmpty(strLogin) && !string.IsNullOrEmpty(strPassword)
                    && !string.IsNullOrEmpty(strDomain))
                {
                    GetAccount(strLogin, strPassword, strDomain, string.Empty, string.Empty, true);
                }
            }

            // Clearing IsStartApp here limits the auto-start check to the first appearance.
            App.IsStartApp = false;

            // Keyboard scaling and the orientation lock apply only while this page is visible;
            // OnDisappearing reverses both.
            DependencyService.Get<IManagerKeyboardScale>().KeyboardScaleOn();
            DependencyService.Get<IManagerSupportedOrientations>().DisableAllOrientation(true);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            DependencyService.Get<IManagerKeyboardScale>().KeyboardScaleOff();
            DependencyService.Get<IManagerSupportedOrientations>().DisableAllOrientation(false);
        }

        void ProgressReporter_ProgressChanged(object sender, DownloadBytesProgress e)
        {
            // Only the start of each file (percent 0) changes the indicator text, to that file's
            // name; other progress values are ignored.
            if (e.percent == 0)
            {
                vwLoading.SetActivityIndicator(e.nameFile);
            }
        }

        /// <summary>
        /// Empty strToken2FA and strUserCode mean a first attempt; the 2FA dialog passes the server
        /// token and the typed code. IsNoDemo decides whether credentials are saved, or the
        /// password cleared on error.
        /// </summary>
        void GetAccount(string strLogin, string strPassword, string strDomain, string strToken2FA, string strUserCode, bool IsNoDemo)
        {
            App.LoggingService.Info($"GetAccount Domain: {strDomain} Login: {strLogin}");

            // Passed to the loader and stored again only after a login without 2FA succeeds.
            ParamContentFile paramContentFile = SettingsClass.GetLastModifiedContentStatuses();

            // https://docs.microsoft.com/en-us/dotnet/api/system.threading.tasks.taskscheduler.fromcurrentsynchronizationcontext?view=netcore-3.1
            TaskScheduler ts = TaskScheduler.FromCurrentSynchronizationContext();

            // The scheduler captured above makes the continuation run on the UI thread, where it
            // updates vwLoading and loginData.
            loginData.ButtonEnabled(false);
            vwLoading.IsVisible = true;
            vwLoading.SetActivityIndicator(AGResources.StringLoading);

            // These locals are shared by both message handlers and the continuation. A code
            // arriving before the server answers is held here; for example, a push code at 2 s
            // followed by a Push reply at 3 s opens the dialog already filled in.
            string pushCode2fa = string.Empty;
            string smsCode2fa = string.Empty;
            LoginServerResult loginServerResult = null;

            // Drops any handlers left by an earlier attempt, so only handlers bound to this
            // attempt's locals stay subscribed.
            UnsubscribePushNotification();
            UnsubscribeSmsNotification();

            _isSubscribePushNotification = true;
            MessagingCenter.Subscribe<PushNotificationParam>(this, "KeyMessageReceived", notificationParam =>
            {
                // Only digit-only messages are treated as codes.
                if (notificationParam.IsOnlyDigit)
                {
                    // Once the continuation has set loginServerResult, a code goes straight to the
                    // dialog, but only if it arrives on the channel that matches Type2FA.
                    if (loginServerResult != null)
                    {
                        if (loginServerResult.Type2FA == TwoFA.Push)
                        {
                            Create2FaDialog(notificationParam.Body, strLogin, strPassword, strDomain, loginServerResult, IsNoDemo);
                        }
                    }
                    else
                    {
                        pushCode2fa = notificationParam.Body;
                    }
                }
            });

            // Stays true while the push subscription is active; UnsubscribePushNotification resets
            // it.
            App.NotificationService.IsAuthorization = true;

            _isSubscribeSmsNotification = true;
            smsOneTimeCodeReceiver?.Start();
            MessagingCenter.Subscribe<SmsNotificationParam>(this, "KeySmsMessageReceived", notificationParam =>
            {
                if (notificationParam.IsOnlyDigit)
                {
                    if (loginServerResult != null)
                    {
                        if (loginServerResult.Type2FA == TwoFA.SMS)
                        {
                            Create2FaDialog(notificationParam.Code, strLogin, strPassword, strDomain, loginServerResult, IsNoDemo);
                        }
                    }
                    else
                    {
                        smsCode2fa = notificationParam.Code;
                    }
                }
            });

            // Cancelling the old source stops an earlier attempt's continuation from overwriting
            // the UI or the 2FA state.
            ctsLogin.Cancel();
            ctsLogin = new CancellationTokenSource();

            var loaderAccount = new LoaderAccount();
            loaderAccount.GetAccount(strLogin, strPassword, strDomain,
                strToken2FA, strUserCode,
                App.GetDeviceId(), paramContentFile, progressReporter).ContinueWith(antecedent =>
                {
                    // Setting this makes the message handlers open or update the dialog directly
                    // instead of buffering codes.
                    loginServerResult = antecedent.Result;

                    App.LoggingService.Info($"Carrier: {((loginServerResult.carrierOptions != null) ? loginServerResult.carrierOptions.ToString() : string.Empty)}");
                    App.LoggingService.Info($"Internet connection: {loginServerResult.internetСonnectionOption.ToString()}");
                    App.LoggingService.Info($"OffsetUtcMin: {loginServerResult.OffsetUtcMin:d}");

                    if (loginServerResult.IsError)
                    {
                        UnsubscribePushNotification();
                        UnsubscribeSmsNotification();

                        // For a real login the stored password is cleared, so auto-start does not
                        // retry credentials that failed.
                        if (IsNoDemo) SettingsClass.SavePassword(string.Empty);

                        ManagerUserDialogs.UserDialogsInstanceAlert(loginServerResult.StrError,
                               AGResources.StringError);
                        App.LoggingService.Error($"GetAccount: {loginServerResult.StrError}");
                        App.NotificationService.ErrorLoadAccount();
                    }
                    else
                    {
                        // No 2FA is required, so this is the full success path: save the session,
                        // fill the image dictionaries, connect the hub, then switch pages.
                        if (loginServerResult.Type2FA == TwoFA.Off)
                        {
                            UnsubscribePushNotification();
                            UnsubscribeSmsNotification();

                            if (IsNoDemo)
                            {
                                SettingsClass.SaveLogin(strLogin);
                                SettingsClass.SaveDomain(strDomain);
                                SettingsClass.SavePassword(strPassword);
                            }

                            SettingsClass.SaveLastModifiedContent(paramContentFile);

                            App.LoggingService.Info("DownloadContentCars: " + loginServerResult.resultDownloadContentCars.ToString());
                            App.LoggingService.Info("DownloadContentStatuses: " + loginServerResult.resultDownloadContentStatuses.ToString());
                            // Content download errors are not fatal: both messages are joined into
                            // a toast and a log line, and login goes on with whatever dictionaries
                            // were returned.
                            if (loginServerResult.resultDownloadContentCars.IsError
                                || loginServerResult.resultDownloadContentStatuses.IsError)
                            {
                                string strError = loginServerResult.resultDownloadContentCars.StrError + " " + loginServerResult.resultDownloadContentStatuses.StrError;
                                Acr.UserDialogs.UserDialogs.Instance.Toast(strError);
                                App.LoggingService.Error($"Content: {strError}");
                            }

                            ContentManager.InitDictionaryCars(loginServerResult.resultDownloadContentCars.dicImageSource);
                            ContentManager.InitDictionaryStatusIcons(loginServerResult.resultDownloadContentStatuses.dicImageSource);

                            Account account = loginServerResult.account;

                            App.LoggingService.Info($"Login ok. WEB: {account.versionString}");
                            App.LoggingService.Info($"Maps user: {account.MapsStrLog}");

                            // Устанавливаем подключения
                            HubConnectionService.SetHubConnectionControl(account.strDomain,
                                account.userId, strLogin, account.userName,
                                App.GetDeviceId(), account.IsCommercialVersion);

                            App.SetMainPageCS(account);
                        }
                        else if (loginServerResult.Type2FA == TwoFA.Push)
                        {
                            // Push 2FA keeps the push subscription, so a code arriving later still
                            // updates the open dialog; any code that came early is filled in now.
                            UnsubscribeSmsNotification();

                            Create2FaDialog(pushCode2fa, strLogin, strPassword, strDomain, loginServerResult, IsNoDemo);
                        }
                        else if (loginServerResult.Type2FA == TwoFA.SMS)
                        {
                            // SMS 2FA keeps only the SMS subscription and receiver running.
                            UnsubscribePushNotification();

                            Create2FaDialog(smsCode2fa, strLogin, strPassword, strDomain, loginServerResult, IsNoDemo);
                        }
                        else
                        {
                            // For any other 2FA type, no channel is listened to, and the dialog
                            // opens empty for manual entry.
                            UnsubscribePushNotification();
                            UnsubscribeSmsNotification();
                            Create2FaDialog(string.Empty, strLogin, strPassword, strDomain, loginServerResult, IsNoDemo);
                        }
                    }

                    // Runs on every branch, 2FA included, so the login button is enabled again
                    // while the popup is open.
                    vwLoading.IsVisible = false;
                    loginData.ButtonEnabled(true);
                }, ctsLogin.Token, TaskContinuationOptions.None, ts);
        }

        /// <summary>
        /// Creates and pushes the popup only when none is open; otherwise it just replaces the
        /// text, which is how a late code reaches an open dialog.
        /// </summary>
        void Create2FaDialog(string text, string strLogin, string strPassword, string strDomain, LoginServerResult loginServerResult, bool IsNoDemo)
        {
            if (dialog2fa == null)
            {
                dialog2fa = new TwoFaPage(AGResources.String2fa);

                // On OK, GetAccount runs again with the server's Token2FA and the entered text,
                // and that call subscribes afresh; on cancel, a load error is reported.
                dialog2fa.ClosedPage += (TwoFaPage.ResultTwoFaPage promtResult) =>
                {
                    // Cleared before unsubscribing so a code arriving afterwards creates no
                    // reference to the closed dialog; both come before a retry, which subscribes
                    // afresh.
                    dialog2fa = null;
                    UnsubscribePushNotification();
                    UnsubscribeSmsNotification();
                    if (promtResult.Ok)
                    {
                        GetAccount(strLogin, strPassword, strDomain, loginServerResult.Token2FA, promtResult.Text, IsNoDemo);
                    }
                    else
                    {
                        App.NotificationService.ErrorLoadAccount();
                    }
                };

                dialog2fa.SetText(text);

                // If pushing the popup fails, the dialog and subscriptions are reset so the next
                // code or attempt can create a new one; on success EndLoadAccount is signalled.
                Navigation.PushPopupAsync(dialog2fa).ContinueWith(resPush =>
                {
                    AggregateException exception = resPush?.Exception;
                    if (exception != null)
                    {
                        dialog2fa = null;
                        UnsubscribePushNotification();
                        UnsubscribeSmsNotification();

                        App.LoggingService.Error(exception.Message);
                    }
                    else
                    {
                        App.NotificationService.EndLoadAccount();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                dialog2fa.SetText(text);
            }
        }

        // -------------------------------------------------------------------
        void UnsubscribePushNotification()
        {
            // Besides removing the handler, this ends the authorization state on
            // NotificationService.
            if (_isSubscribePushNotification)
            {
                _isSubscribePushNotification = false;
                MessagingCenter.Unsubscribe<PushNotificationParam>(this, "KeyMessageReceived");
                App.NotificationService.IsAuthorization = false;
            }
        }
        // -------------------------------------------------------------------
        void UnsubscribeSmsNotification()
        {
            // Stops the SMS receiver together with the subscription, so it runs only while an SMS
            // code is awaited.
            if (_isSubscribeSmsNotification)
            {
                _isSubscribeSmsNotification = false;
                MessagingCenter.Unsubscribe<SmsNotificationParam>(this, "KeySmsMessageReceived");

                smsOneTimeCodeReceiver?.Stop();
            }
        }
        // -------------------------------------------------------------------
        public void Dispose()
        {
            // Cancelling stops a pending login continuation from touching the page after disposal;
            // the dialog and both subscriptions are then released.
            ctsLogin.Cancel();
            if (dialog2fa != null)
            {
                dialog2fa.Dispose();
                dialog2fa = null;
            }

            UnsubscribePushNotification();
            UnsubscribeSmsNotification();
        }

    }
}
