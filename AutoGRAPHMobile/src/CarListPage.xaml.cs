/*
 * Shows the vehicles and vehicle groups of the current organization, or of one group, in a list
 * view. It loads them through LoaderCars and puts the first returned group's items into the list.
 * A load is started by Init, by a non-empty search, by the refresh button or by pull-to-refresh.
 * Each load cancels the pending continuation of the previous one through ctsGetCars, and every
 * continuation runs on the UI synchronization context. When the loader returns more than one
 * group, extra CarListPage instances are pushed in a chain, each registered as the child of the
 * page before it. Cell actions reach this page through the ManagerCarCellEvent callbacks, and a
 * stored stack of groups is kept in step with the page in Init, InitGroup and OnAppearing.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Classes.DataTemplateSelectors;
using AutoGRAPHMobile.Classes.Maps;
using AutoGRAPHMobile.CustomRenderers;
using AutoGRAPHMobile.Server;
using AutoGRAPHMobile.SignalR;
using AutoGRAPHMobile.ViewModels;
using DeviceOrientation.Forms.Plugin.Abstractions;
using MR.Gestures;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamarinLibrary;
using XamarinLibrary.Dependency;

using AutoGRAPHMobile.Resources;
using XamarinLibrary.Logs;
using NLog;

namespace AutoGRAPHMobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarListPage : SearchPage
    {
        /// <summary>
        /// Shared with the cell event manager through SetManagerCarCellEvent. This page executes
        /// its Enable and Disable commands around scrolling, its DownCommand on grid touches and
        /// its SwipeCell command on orientation changes.
        /// </summary>
        SwipeListParam swipeListParam = new SwipeListParam();

        /// <summary>
        /// Set only when a search with non-empty text has replaced the list. When the search ends,
        /// dEndSearch sees this flag and reloads the normal list; a search that ends without such a
        /// query leaves the list as it is and triggers no reload.
        /// </summary>
        private bool IsActionSearch;
        /// <summary>
        /// Non-null while the organization picker is open, which stops a second picker from
        /// opening. It is set back to null when the popup closes or when opening it fails.
        /// </summary>
        private SelectPopupList<Organization> selectPopupListOrgExt;

        /// <summary>
        /// Replaced before every load, with the old source cancelled first. Cancelling stops a
        /// continuation that has not yet started from writing stale results into the list; the
        /// loader call itself is not given this token.
        /// </summary>
        CancellationTokenSource ctsGetCars = new CancellationTokenSource();

        /// <summary>
        /// Null means the page shows the whole organization; otherwise it is the group shown.
        /// StartTaskGetCars reads it to choose between an organization load and a group load, and
        /// OnAppearing copies it into the account's current group.
        /// </summary>
        internal CarGroup VGroupData;

        /// <summary>
        /// Passed to ExternalApps.Call when a car's still action fires.
        /// </summary>
        IManagerLocation managerLocation = DependencyService.Get<IManagerLocation>();

        public CarListPage()
        {
            InitializeComponent();

            InitControl();
        }

        /// <summary>
        /// The masterDetail reference is later passed to the map pages this page creates, and it
        /// receives a new Flyout or Detail page when the organization changes. The parameterless
        /// constructor leaves it unset.
        /// </summary>
        public CarListPage(MainPageCS masterDetail)
        {
            InitializeComponent();

            this._masterDetail = masterDetail;

            InitControl();
        }

        /// <summary>
        /// Both constructors call this after InitializeComponent, so the named controls already
        /// exist when their handlers are attached here.
        /// </summary>
        private void InitControl()
        {
            listView.StartScroll += ListView_StartScroll;
            listView.EndScroll += ListView_EndScroll;

            swipeListParam.contentPage = this;

            // Undoes what the search button hid by bringing back the bottom bar and
            // pull-to-refresh.
            dEndSearch = new EmptyFunc(() => {
                bottomBar.IsVisible = true;
                listView.IsPullToRefreshEnabled = true;

                if (IsActionSearch)
                {
                    IsActionSearch = false;
                    // The list still holds search results at this point, so the normal contents
                    // are loaded again with no preloaded groups.
                    StartTaskGetCars(null);
                }
            });

            // Empty or null text is ignored, so the list stays as it was.
            dSearchCommand = new SearchCommand(text => {
                if (!String.IsNullOrEmpty(text))
                {
                    IsActionSearch = true;

                    vwLoading.SetActivityIndicator(AGResources.StringLoading);
                    LoadingVisible(true);

                    // Any pending load is cancelled so that its continuation cannot overwrite the
                    // search results once they arrive.
                    ctsGetCars.Cancel();
                    ctsGetCars = new CancellationTokenSource();

                    AGRequestParam param = new AGRequestParam(_account);
                    LoaderCars loader = new LoaderCars();         
                    // The arguments are an organization flag of true, the current organization id,
                    // no group and the search text. The search therefore spans the whole current
                    // organization, even when this page shows a group.
                    loader.GetCars(true, _account.currentIdOrg, null, text, _account, param, null).ContinueWith(antecedent => {
                        LoadingVisible(false);

                        GetCarsResult bgResult = antecedent.Result;

                        if (bgResult.IsError)
                        {
                            App.LoggingService.Error(String.Format("SearchCommand: {0}", bgResult.StrError));
                            ManagerUserDialogs.UserDialogsInstanceAlert(bgResult.StrError, AGResources.StringError);

                            return;
                        }

                        // Only the first result group is shown. Search results never push nested
                        // group pages.
                        LoadResultCarsGroup loadResultCarsGroup = bgResult.lLoadResultCarsGroup[0];

                        // The cell callbacks are rewired for the manager that came with the new
                        // results.
                        SetManagerCarCellEvent(loadResultCarsGroup.managerEvent);

                        List<CarBase> lCars = loadResultCarsGroup.listCarBase;
                        listView.ItemsSource = lCars;

                        // A null list is logged as a count of 0.
                        App.LoggingService.Info(String.Format("SearchCommand: {0:d}", lCars?.Count ?? 0));
                    }, ctsGetCars.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                }
            });

            // Hides the bottom bar and disables pull-to-refresh for the length of the search.
            // dEndSearch restores both.
            buttomSearch.callback = () => {
                NavigationLogging("bSearch", ChangeUiActionType.Open);
                bottomBar.IsVisible = false;
                listView.IsPullToRefreshEnabled = false;

                StartSearch();
            };

            buttomRefresh.callback = () => {
                NavigationLogging("bRefresh", ChangeUiActionType.Open);
                Refresh();
            };

            // With a global map page, that map is switched in place to the organization view.
            // Otherwise a new map page is pushed, but only when no child page is open, so repeated
            // taps do not stack pages.
            buttomOrgToMap.callback = () =>
            {
                if (_globalMapPage != null)
                {
                    this._globalMapPage.SetCurrentUrl(GetUrlAddressForOrganization(_account.currentIdOrg), _account, null, _account.currentOrgName, "", null);
                }
                else if (_childPage is null)
                {
                    IMapPage mapPage = MapScriptToWeb.GetMapPage(GetUrlAddressForOrganization(_account.currentIdOrg), _account, null, _account.currentOrgName, "", null, _masterDetail);

                    _childPage = mapPage.GetPage();
                    NavigationPushAsync(_childPage);
                }
            };

            // Acts only on a group page. It uses the group id to build the group last-position URL
            // and follows the same in-place or push rule as the organization button.
            buttomFolderToMap.callback = () =>
            {
                if (VGroupData != null)
                {
                    if (this._globalMapPage != null)
                    {
                        this._globalMapPage.SetCurrentUrl(GetUrlAddressForGroupCar(VGroupData.id), _account, null, _account.currentGrName, _account.currentOrgName, null);
                    }
                    else if (_childPage is null)
                    {
                        IMapPage mapPage = MapScriptToWeb.GetMapPage(GetUrlAddressForGroupCar(VGroupData.id), _account, null, _account.currentGrName, _account.currentOrgName, null, _masterDetail);

                        _childPage = mapPage.GetPage();
                        NavigationPushAsync(_childPage);
                    }
                }
            };

            // On tablets a Menu toolbar item is added. It pushes a MainMenuPage when no child page
            // is open, and on Android it also ends any active search.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                ToolbarItem tbiMenu = new ToolbarItem { Text = AGResources.StringMenu };
                tbiMenu.Clicked += (object sender, EventArgs e) =>
                {
                    if (_childPage is null)
                    {
                        MainMenuPage mmp = new MainMenuPage();
                        mmp.Init(_account, _globalMapPage);
                        _childPage = mmp;

                        NavigationPushAsync(mmp);
                    }

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        StopSearch();
                    }
                };

                ToolbarItems.Add(tbiMenu);
            }
        }

        /// <summary>
        /// Re-attaches the grid Down handler and re-enables swipe events once scrolling stops.
        /// </summary>
        private void ListView_EndScroll(object sender, EventArgs e)
        {
            gridDown.Down += gridDown_Down;
            swipeListParam.EnableEventCommand.Execute(null);
        }

        /// <summary>
        /// Detaches the grid Down handler and disables swipe events while the list scrolls, so
        /// touches made during a scroll are not passed to swipe handling.
        /// </summary>
        private void ListView_StartScroll(object sender, EventArgs e)
        {
            gridDown.Down -= gridDown_Down;
            swipeListParam.DisableEventCommand.Execute(null);
        }

        /// <summary>
        /// Runs each time the page becomes visible, including on return from a child page. It sets
        /// the account's current group and the stored group stack to match this page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            StackGroups stackGroups = SettingsClass.GetStackGroups();

            if (this.VGroupData == null)
            {
                // An organization-level page marks the account as having no group with -1, the
                // same value the organization picker checks, and empties the stored stack.
                this._account.currentIdGr = -1;
                this._account.currentGrName = String.Empty;

                stackGroups.Clear();
            }
            else
            {
                this._account.currentIdGr = this.VGroupData.id;
                this._account.currentGrName = this.VGroupData.name;

                // A group page passes its own group data to the stack's Clear overload before the
                // stack is saved.
                stackGroups.Clear(VGroupData.vehicleGroupData);
            }

            SettingsClass.SaveStackGroups(stackGroups);

            // The subscription is made on appearing and removed on disappearing, so only the
            // visible page runs SwipeCell when the orientation changes.
            MessagingCenter.Subscribe<DeviceOrientationChangeMessage>(this, DeviceOrientationChangeMessage.MessageId, (message) =>
            {
                swipeListParam.SwipeCell.Execute(null);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<DeviceOrientationChangeMessage>(this, DeviceOrientationChangeMessage.MessageId);
        }

        /// <summary>
        /// Builds a group page from results that are already loaded, without starting a load of its
        /// own. The loading indicator it turns on is turned off later by the StartTaskGetCars
        /// continuation, which goes through the pages returned by CallGroupPagesAsync.
        /// </summary>
        internal void InitGroup(Account account, CarGroup carGroup, IMapPage globalMapPage, List<CarBase> listCarBase)
        {
            StackGroups stackGroups = SettingsClass.GetStackGroups();
            // The group is pushed onto the stored stack, so each page in a chain adds one entry in
            // push order.
            stackGroups.Add(carGroup.vehicleGroupData);           
            SettingsClass.SaveStackGroups(stackGroups);

            Title = carGroup.name;
            tbiSelectOrg.Text = account.currentOrgName;

            this._globalMapPage = globalMapPage;
            this._account = account;
            this.VGroupData = carGroup;

            vwLoading.SetActivityIndicator(AGResources.StringLoading);
            LoadingVisible(true);

            // Pages built here are always group pages, so the folder map button is always shown.
            buttomFolderToMap.IsVisible = true;

            listView.ItemsSource = listCarBase;
        }

        /// <summary>
        /// Sets the page up as an organization page when carGroup is null, or as a group page
        /// otherwise. It adds the group to the stored stack or clears the stack, then starts a
        /// load; listGroups goes straight through to the loader.
        /// </summary>
        internal void Init(Account account, CarGroup carGroup, IMapPage globalMapPage, List<VehicleGroupData> listGroups)
        {
            StackGroups stackGroups = SettingsClass.GetStackGroups();
            if (carGroup != null)
            {
                stackGroups.Add(carGroup.vehicleGroupData);
            }
            else
            {
                stackGroups.Clear();
            }
            SettingsClass.SaveStackGroups(stackGroups);

            Title = carGroup != null ? carGroup.name : String.Empty;
            tbiSelectOrg.Text = account.currentOrgName;

            this._globalMapPage = globalMapPage;
            this._account = account;
            this.VGroupData = carGroup;

            // StartTaskGetCars reads VGroupData and _account, so both must be assigned before this
            // call.
            StartTaskGetCars(listGroups);

            // On an organization page, a global map, if there is one, is switched to that
            // organization's last-position view.
            if (globalMapPage != null && VGroupData == null)
            {
                globalMapPage.SetCurrentUrl(GetUrlAddressForOrganization(account.currentIdOrg), account, null, account.currentOrgName, "", null);
            }
        }

        /// <summary>
        /// Records the given page as this page's child. The _childPage checks in this page's
        /// navigation methods then stop further pushes from it.
        /// </summary>
        internal void SetCarListPageExt(CarListPage carListPage)
        {
            this._childPage = carListPage;
        }

        /// <summary>
        /// Hands the manager the four cell callbacks of this page and the shared swipe parameters.
        /// </summary>
        internal void SetManagerCarCellEvent(ManagerCarCellEvent managerEvent)
        {
            managerEvent.Init(GoToMap, TappedCell, GoToMapTrack, TappedStill, swipeListParam);
        }

        /// <summary>
        /// Loads this page's contents, an organization when VGroupData is null and a group
        /// otherwise. It shows the first result and pushes any further result groups as nested
        /// pages.
        /// </summary>
        void StartTaskGetCars(List<VehicleGroupData> listGroups)
        {
            bool IsOrg = VGroupData == null;

            // Stays -1 on group pages, where the loader receives VGroupData instead.
            int orgId = -1;

            buttomFolderToMap.IsVisible = !IsOrg;

            if (IsOrg)
            {
                orgId = _account.currentIdOrg;
                // Only for organization loads, the hub login and the saved current organization
                // are updated before the request is sent.
                HubConnectionService.UserLogin(orgId);

                SettingsClass.SaveCurrentOrganization(new OrganizationData { id = orgId });
            }
            
            vwLoading.SetActivityIndicator(AGResources.StringLoading);
            LoadingVisible(true);

            ctsGetCars.Cancel();
            ctsGetCars = new CancellationTokenSource();

            AGRequestParam param = new AGRequestParam(_account);
            LoaderCars loader = new LoaderCars();
            loader.GetCars(IsOrg, orgId, VGroupData, String.Empty, _account, param, listGroups).ContinueWith(antecedent => {
                // Used only in log messages. It is the organization id for an organization load
                // and the group id otherwise.
                long groupId = IsOrg ? _account.currentIdOrg : VGroupData.id;

                GetCarsResult bgResult = antecedent.Result;
                // On error the indicator is hidden and an alert is shown. EndLoadAccount is still
                // called, so the notification service is told that loading ended on every path.
                if (bgResult.IsError)
                {
                    LoadingVisible(false);

                    App.LoggingService.Error(String.Format("StartTaskGetCars: {0} ID: {1:d} {2}", IsOrg ? "Org" : "Gr", groupId, bgResult.StrError));
                    ManagerUserDialogs.UserDialogsInstanceAlert(bgResult.StrError, AGResources.StringError);

                    App.NotificationService.EndLoadAccount();
                    return;
                }

                List<LoadResultCarsGroup> lLoadResultCarsGroup = bgResult.lLoadResultCarsGroup;
                // Entry 0 holds this page's own contents. Any later entries are nested groups,
                // which CallGroupPagesAsync shows on separate pages.
                LoadResultCarsGroup loadResultCarsGroup = lLoadResultCarsGroup[0];
                SetManagerCarCellEvent(loadResultCarsGroup.managerEvent);

                List<CarBase> lCars = loadResultCarsGroup.listCarBase;
                listView.ItemsSource = lCars;
                App.LoggingService.Info(String.Format("StartTaskGetCars: {0} ID: {1:d} Count: {2:d}", IsOrg ? "Org" : "Gr", groupId, lCars?.Count ?? 0));

                // With three entries, for example, the log reads 2 and two pages are pushed, one
                // over the other. This page keeps its indicator until all pushes finish; then its
                // own indicator and that of each pushed page are hidden.
                if (lLoadResultCarsGroup.Count > 1)
                {
                    App.LoggingService.Info(String.Format("Loaded stack groups: {0:d}", lLoadResultCarsGroup.Count - 1));

                    // The token is read when this inner continuation is attached, so it belongs to
                    // whatever source is current at that moment.
                    CallGroupPagesAsync(_account, _globalMapPage, this, lLoadResultCarsGroup, this._masterDetail).ContinueWith(resGrPgs => 
                    {
                        LoadingVisible(false);

                        List<CarListPage> lCallPages = resGrPgs.Result;
                        if(lCallPages != null)
                        {
                            for(int i = 0; i < lCallPages.Count; i++)
                            {
                                lCallPages[i].LoadingVisible(false);
                            }
                        }

                        App.NotificationService.EndLoadAccount();
                    }, ctsGetCars.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    LoadingVisible(false);
                    App.NotificationService.EndLoadAccount();
                }
            }, ctsGetCars.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());       
        }

        /// <summary>
        /// Builds the last-position URL for a single unit from the account's domain and token.
        /// </summary>
        private string GetUrlAddressForCar(Car car)
        {
            RequestBuilder requestBuilder = new RequestBuilder();
            return requestBuilder.lastPosition(_account.strDomain, car.id, ContScreen.CS_Unit, _account.token);
        }

        private string GetUrlAddressForGroupCar(CarGroup group)
        {
            return GetUrlAddressForGroupCar(group.id);
        }

        /// <summary>
        /// Same request as for a unit, but with the group screen type and the group id.
        /// </summary>
        private string GetUrlAddressForGroupCar(long groupid)
        {
            RequestBuilder requestBuilder = new RequestBuilder();
            return requestBuilder.lastPosition(_account.strDomain, groupid, ContScreen.CS_Group, _account.token);
        }

        /// <summary>
        /// Same request with the organization screen type. It is internal because it is also called
        /// outside the page's own handlers.
        /// </summary>
        internal string GetUrlAddressForOrganization(int orgId)
        {
            RequestBuilder requestBuilder = new RequestBuilder();
            return requestBuilder.lastPosition(_account.strDomain, orgId, ContScreen.CS_Org, _account.token);
        }

        /// <summary>
        /// A Car opens its unit view with its name and gosNumber as the texts. A CarGroup opens the
        /// group view with the organization name. Any other CarBase is ignored.
        /// </summary>
        private void GoToMap(CarBase carBase)
        {
            if (carBase is Car car)
            {
                if (_globalMapPage != null)
                {
                    _globalMapPage.SetCurrentUrl(GetUrlAddressForCar(car), _account, null, car.name, car.gosNumber, car);
                }
                else if (_childPage is null)
                {
                    IMapPage mapPage = MapScriptToWeb.GetMapPage(GetUrlAddressForCar(car), _account, null, car.name, car.gosNumber, car, _masterDetail);

                    _childPage = mapPage.GetPage();
                    NavigationPushAsync(_childPage);   
                }
            }
            else if (carBase is CarGroup group)
            {
                if (_globalMapPage != null)
                {
                    _globalMapPage.SetCurrentUrl(GetUrlAddressForGroupCar(group), _account, null, group.name, _account.currentOrgName, null);
                }
                else if (_childPage is null)
                {
                    IMapPage mapPage = MapScriptToWeb.GetMapPage(GetUrlAddressForGroupCar(group), _account, null, group.name, _account.currentOrgName, null, _masterDetail);

                    _childPage = mapPage.GetPage();
                    NavigationPushAsync(_childPage);
                }
            }
        }

        /// <summary>
        /// Opens a track only for Car items. The period comes from SelectorDateTimeService: when
        /// GetDay returns false, the selected start and end are used; otherwise the date of the
        /// car's local last time is used.
        /// </summary>
        private void GoToMapTrack(CarBase carBase)
        {
            if (carBase is Car car)
            {
                DetailProps detailProps = new DetailProps();
                if (!SelectorDateTimeService.GetDay())
                {
                    DetailProps dSelDateTime = SelectorDateTimeService.GetDateTime();
                    detailProps.SetStartEnd(dSelDateTime.startDate, dSelDateTime.endDate);
                }
                else
                {
                    detailProps.SetCurrentDate(car.GetLocalLastTime());
                }

                if (this._globalMapPage != null)
                {
                    // The car id and the computed period are carried to the map page together with
                    // the track URL.
                    TrackParamMapPage trackParamMapPage = new TrackParamMapPage(car.id, detailProps.startDate, detailProps.endDate);
                    this._globalMapPage.SetCurrentUrl(RequestBuilder.getUrlAddressForTrack(_account, car, detailProps), _account, trackParamMapPage, car.name, car.gosNumber, car);
                }
                else if (_childPage is null)
                {
                    TrackParamMapPage trackParamMapPage = new TrackParamMapPage(car.id, detailProps.startDate, detailProps.endDate);
                    IMapPage mapPage = MapScriptToWeb.GetMapPage(RequestBuilder.getUrlAddressForTrack(_account, car, detailProps), _account, trackParamMapPage, car.name, car.gosNumber, car, _masterDetail);

                    _childPage = mapPage.GetPage();
                    NavigationPushAsync(_childPage);
                }
            }
        }

        /// <summary>
        /// The selection is cleared first. A group tap always opens a nested group page with no
        /// preloaded groups. A car tap opens its details only when no child page is open.
        /// </summary>
        private void TappedCell(CarBase carBase)
        {
            listView.SelectedItem = null;

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    StopSearch();
                }
            }

            if (carBase is CarGroup group)
            {
                CallGroupPage(group, null);
                return;
            }

            if (carBase is Car car && _childPage is null)
            {
                // Cars without enabled billing get an alert instead: the parse error message when
                // IsErrorParse is set, otherwise the billing text.
                if (car.IsEnabledBilling())
                {
                    try
                    {
                        DetailPage detailPage = new DetailPage();
                        detailPage.Init(_account, car, _globalMapPage, this._masterDetail);

                        NavigationPushAsync(detailPage);
                        // The child page is recorded only after the push call. An exception from
                        // Init or from the push skips this line and is logged and shown in an
                        // alert.
                        _childPage = detailPage;
                    }
                    catch (Exception ex)
                    {
                        App.LoggingService.Error(ex.Message);
                        ManagerUserDialogs.UserDialogsInstanceAlert(ex.Message, AGResources.StringError);
                    }
                }
                else
                {
                    ManagerUserDialogs.UserDialogsInstanceAlert(car.IsErrorParse ? car.msgErrorParse : AGResources.StringBilling, AGResources.StringError);
                }
            }
        }

        /// <summary>
        /// Passes the car's latitude and longitude to ExternalApps.Call. Group items do nothing.
        /// </summary>
        private void TappedStill(CarBase carBase)
        {
            if (carBase is Car car)
            {
                ExternalApps.Call(this, managerLocation, car.GetLat(), car.GetLng());
            }
        }

        /// <summary>
        /// Opens the organization picker unless one is already open. Tablet presentation is
        /// switched off while it shows and switched back when it closes or fails.
        /// </summary>
        void TbiSelectOrg_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (selectPopupListOrgExt is null)
                {
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            StopSearch();
                        }
                    }

                    NavigationLogging("SelectPopupListOrgExt", ChangeUiActionType.Show);
                    selectPopupListOrgExt = new SelectPopupList<Organization>(
                        text: AGResources.StringOrganizations.ToUpper(),
                        colorBackground: Color.FromHex("#3e79b2"),
                        listItems: _account.organizations,
                        memberName: "name",
                        textCancel: AGResources.StringCancel.ToUpper(),
                        dataTemplate: new DataTemplate(typeof(Cells.OrganizationCell)))
                    {
                        ImageButtonClose = "buttonLogin.png",
                        TextColorClose = (Color)Application.Current.Resources["TextColorButton"],
                        resultItemSelect = (Organization org) => 
                        {
                            OrganizationData od = org.organizationData;
                            // Nothing changes when the same organization is chosen while already
                            // at organization level. On a group page of that same organization,
                            // for example with currentIdGr 15, the same choice still resets to
                            // organization level and reloads.
                            if (_account.currentIdOrg != od.id || _account.currentIdGr != -1)
                            {
                                _account.currentIdGr = -1;
                                _account.currentGrName = String.Empty;

                                _account.currentIdOrg = od.id;
                                _account.currentOrgName = org.name;

                                // This page is set up again as an organization page and its
                                // contents are reloaded.
                                Init(_account, null, _globalMapPage, null);

                                NavigationPage navigationPage = 
                                    new NavigationPage(this) 
                                    { 
                                        BarBackgroundColor = (Color)Application.Current.Resources["BarBackgroundColor"],
                                        BarTextColor = (Color)Application.Current.Resources["BarTextColor"] 
                                    };

                                // The page is wrapped in a new NavigationPage and installed as the
                                // Flyout on tablets or as the Detail on phones.
                                if (Device.Idiom == TargetIdiom.Tablet)
                                {
                                    navigationPage.Title = AGResources.StringListVehicles;
                                    this._masterDetail.Flyout = navigationPage;
                                }
                                else
                                {
                                    this._masterDetail.Detail = navigationPage;
                                }

                            }
                        }
                    };
                    // On close, the tablet presentation is restored and the field is cleared so
                    // the picker can be opened again.
                    selectPopupListOrgExt.ClosePopup += (object _sender, EventArgs _e) =>
                    {
                        this.MasterDetailPresentedTrueTablet();
                        selectPopupListOrgExt = null;

                        NavigationLogging("SelectPopupListOrgExt", ChangeUiActionType.Hide);
                    };

                    MasterDetailPresentedFalseTablet();
                    this.Navigation.PushPopupAsync(selectPopupListOrgExt).ContinueWith(resPush =>
                    {
                        // A failed popup push is handled like a close, and the error is logged.
                        AggregateException ex = resPush?.Exception;
                        if (ex != null)
                        {
                            this.MasterDetailPresentedTrueTablet();
                            selectPopupListOrgExt = null;

                            App.LoggingService.Error(ex.Message);
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised while building or opening the popup get the same reset as a
                // failed push.
                this.MasterDetailPresentedTrueTablet();
                selectPopupListOrgExt = null;

                App.LoggingService.Error(String.Format("TbiSelectOrg: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Passes grid touches to the swipe handling. The handler is only attached while the list
        /// is not scrolling.
        /// </summary>
        void gridDown_Down(object sender, DownUpEventArgs e)
        {
            swipeListParam.DownCommand.Execute(e);
        }

        public override string ToString()
        {
            // Gives the page title, which is empty for an organization page set up through Init.
            return Title;
        }

        protected override bool OnBackButtonPressed()
        {
            // An active search is ended first, and the back press is consumed instead of
            // navigating.
            if (IsSearch())
            {
                StopSearch();
                return true;
            }

            return base.OnBackButtonPressed();
        }

        void listView_Refreshing(object sender, EventArgs e)
        {
            // The built-in refresh spinner is stopped at once, and progress is shown by vwLoading
            // through StartTaskGetCars instead.
            listView.IsRefreshing = false;
            Refresh();
        }

        /// <summary>
        /// Blocks touches on the grid while the loading overlay is visible.
        /// </summary>
        private void LoadingVisible(bool isVisible)
        {
            vwLoading.IsVisible = isVisible;
            gridDown.IsEnabled = !isVisible;
        }

        /// <summary>
        /// Pushes a nested group page only when this page has no child page open, so a tap never
        /// stacks a second page.
        /// </summary>
        private void CallGroupPage(CarGroup carGroup, List<VehicleGroupData> listGroups)
        {
            if (_childPage is null)
            {
                CarListPage carListPage = new CarListPage(this._masterDetail);
                carListPage.Init(_account, carGroup, _globalMapPage, listGroups);

                NavigationPushAsync(carListPage);
                _childPage = carListPage;
            }
        }

        /// <summary>
        /// Pushes one page for each result group from index 1 onwards. Each page is pushed without
        /// animation on top of the previous one and registered as that page's child. For example,
        /// entries [own, A, B] put A over this page and B over A.
        /// </summary>
        async Task<List<CarListPage>> CallGroupPagesAsync(Account account, IMapPage gMapPage, CarListPage rootPage, List<LoadResultCarsGroup> lLoadResultCarsGroup, MainPageCS masterDetail)
        {
            List<CarListPage> lCallPages = new List<CarListPage>();

            try
            {
                for (int i = 1; i < lLoadResultCarsGroup.Count; i++)
                {
                    LoadResultCarsGroup lrcg = lLoadResultCarsGroup[i];

                    CarListPage carListPage = new CarListPage(masterDetail);
                    carListPage.SetManagerCarCellEvent(lrcg.managerEvent);

                    carListPage.InitGroup(account, lrcg.loadedGroup, gMapPage, lrcg.listCarBase);
                    rootPage.SetCarListPageExt(carListPage);

                    // The push is awaited so the pages enter the navigation stack in result order
                    // before rootPage moves on.
                    await rootPage.Navigation.PushAsync(carListPage, false);
                    rootPage = carListPage;

                    lCallPages.Add(carListPage);
                }
            }
            catch
            {
            }

            // Exceptions are swallowed, and the pages pushed so far are still returned so the
            // caller can hide their loading indicators.
            return lCallPages;
        }

        private void Refresh()
        {
            // Reloads with no preloaded groups. Both the refresh button and pull-to-refresh use
            // this.
            StartTaskGetCars(null);
        }

        public override void Dispose()
        {
            // Clears the child page, then cancels any pending load continuation.
            ClearChildPage();
            
            ctsGetCars.Cancel();
        }
    }
}
