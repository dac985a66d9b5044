/*
 * Builds the menu page: buttons that open sub-pages and a date-range selector whose mode and range
 * are saved through SelectorDateTimeService. The constructor wires the button callbacks and
 * restores the saved selector state, and Init fills in account details. Opening a sub-page
 * subscribes to the Appearing event of the page under it; when that page shows again, the handler
 * unsubscribes, turns master-detail gestures back on and clears the child page. On iOS the
 * selector loses focus when the menu is shown or hidden or the map selector opens, and Dispose
 * removes those subscriptions.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Classes.Maps;
using AutoGRAPHMobile.MyElements;
using AutoGRAPHMobile.Resources;
using AutoGRAPHMobile.ViewModels;
using System;
using System.Linq;
using XamarinLibrary;
using XamarinLibrary.Logs;
using Xamarin.Forms;

namespace AutoGRAPHMobile
{
	public partial class MainMenuPage : BaseContentPage
	{
		public MainMenuPage ()
		{
			InitializeComponent ();

			InitControl ();
		}
        public MainMenuPage(MainPageCS masterDetail)
		{
			InitializeComponent ();
            _masterDetail = masterDetail;

            InitControl ();
		}
        protected override void OnAppearing()
        {
        }
        void InitControl()
        {
            // Tablets title the page as the menu; other devices title it as settings.
            Title = (Device.Idiom == TargetIdiom.Tablet ? AGResources.StringMenu : AGResources.StringSettings);

            bAbout.TextButton = AGResources.StringAbout.ToUpper();
            bSettings.TextButton = AGResources.StringSettings.ToUpper();
            bLogin.TextButton = AGResources.StringExit.ToUpper();
            bSupport.TextButton = AGResources.StringSupport.ToUpper();

            bLogin.callback = () => App.SetStartPage();
            // The null check on _childPage blocks a second push, for example from a double tap,
            // while a sub-page is already open.
            bSettings.callback = () => { if (_childPage == null) ShowMenuPage(new MainMenu.SettingsPage()); };
            // _account is set only in Init, so the About page gets whatever account Init last
            // supplied.
            bAbout.callback = () => { if (_childPage == null) { MainMenu.AboutPage page = new MainMenu.AboutPage(); page.Init(_account); ShowMenuPage(page); } };
            bSupport.callback = () => { if (_childPage == null) ShowMenuPage(new MainMenu.SupportPage()); };

            bPartnerInfo.callback = () =>
            {
                if (_childPage == null)
                {
                    MainMenu.PartnerInfoPage page = new MainMenu.PartnerInfoPage();
                    page.Init(_account);
                    ShowMenuPage(page);
                }
            };

            tsSettings.Text = AGResources.StringTimeInterval.ToUpper();
            // Restores the saved one-day toggle and date range, so the selector matches what the
            // user chose last.
            sDay.IsToggled = SelectorDateTimeService.GetDay();
            selectorDateTime.SetMode(sDay.IsToggled ? ModeSelectorDateTime.OneDay : ModeSelectorDateTime.ManyDay);
            var detailProps = SelectorDateTimeService.GetDateTime();
            selectorDateTime.SetDateTime(detailProps.startDate, detailProps.endDate);
            // Each user edit is stored first and then announced through EventChage, so listeners
            // read the new range.
            selectorDateTime.editDate = (dtStart, dtEnd) =>
            {
                SelectorDateTimeService.SetDateTime(dtStart, dtEnd);
                SelectorDateTimeService.EventChage();
            };
            // Only on iOS, and only when a master-detail host exists: opening or closing the menu
            // unfocuses the date selector.
            if (Device.RuntimePlatform == Device.iOS && _masterDetail != null)
            {
                _masterDetail.IsPresentedChanged += UnfocusSelectorDateTime;
            }
        }
        internal void Init(Account account, IMapPage globalMapPage)
        {
            _account = account;
            _globalMapPage = globalMapPage;

            labelVersion.Text = account.versionString;
            labelServerUrl.Text = account.strDomain;
            labelUserName.Text = account.userName;
            labelUserLogin.Text = account.strLogin;

            bPartnerInfo.IsVisible = App.BrandManager.ShowPartnerInfo(account.partnerInfo);

            if (Device.RuntimePlatform == Device.iOS && _globalMapPage != null)
            {
                _globalMapPage.ShowSelectorMaps += UnfocusSelectorDateTime;
            }
        }
        void ShowMenuPage(BaseContentPage contentPage)
        {
            // Set before the push so the button guards reject further taps until the child page is
            // cleared.
            _childPage = contentPage;
            if (_masterDetail != null)
            {
                // The top page of the detail stack reappears once the pushed page is popped, so
                // its Appearing event marks the return to the menu.
                var lastPage = _masterDetail.Detail.Navigation.NavigationStack.Last();
                lastPage.Appearing += LastStackPage_Appearing;
                // Swipe gestures stay off while the sub-page is open and are turned back on in
                // LastStackPage_Appearing.
                _masterDetail.GestureDisabled();
                NavigationPushAsync(lastPage, contentPage);
            }
            else
            {
                var lastPage = Navigation.NavigationStack.Last();
                lastPage.Appearing += LastStackPage_Appearing;
                NavigationPushAsync(lastPage, contentPage);
            }
        }
        void LastStackPage_Appearing(object sender, EventArgs e)
        {
            var el = sender as Page;
            // Unsubscribing makes the handler run once per push, so later appearances of the same
            // page don't clear again or stack handlers.
            el.Appearing -= LastStackPage_Appearing;
            if (_masterDetail != null)
            {
                _masterDetail.GestureEnabled();
            }
            ClearChildPage(el);
        }
        void UnfocusSelectorDateTime(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                selectorDateTime.UnfocusSelectorDateTime();
            }
        }
        private void sDay_Toggled(object sender, ToggledEventArgs e)
        {
            LogUtility.NavigationLogging($"sDay {sDay.IsToggled}", this, ChangeUiActionType.PushButton);
            selectorDateTime.SetMode(sDay.IsToggled ? ModeSelectorDateTime.OneDay : ModeSelectorDateTime.ManyDay);
            // Saves the mode and then notifies listeners, in the same order as editDate.
            SelectorDateTimeService.SetDay(sDay.IsToggled);
            SelectorDateTimeService.EventChage();
        }
        public override void Dispose()
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!_disposed)
            {
                _disposed = true;
                ClearChildPage();
                // Mirrors the iOS-only subscriptions, so the host and the map page no longer hold
                // a reference to this page through their events.
                if(Device.RuntimePlatform == Device.iOS)
                {
                    if (_globalMapPage != null)
                    {
                        _globalMapPage.ShowSelectorMaps -= UnfocusSelectorDateTime;
                    }
                    if (_masterDetail != null)
                    {
                        _masterDetail.IsPresentedChanged -= UnfocusSelectorDateTime;
                    }
                }
            }
        }
    }
}
