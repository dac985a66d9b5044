/*
 * Shows one vehicle's detail screen for a single day or a chosen period. A stage bar picks a kind
 * of detail, which loads in the background into a list; with no stage chosen, a last-info list
 * loads instead. Init must run first: it stores the car, account and map page, builds the stages,
 * restores the saved stage and starts the first load. Date arrows, the date picker and the
 * date-time selector message update detailProps and reload through GetDetails. Each load cancels
 * the shared token source and continues on the UI scheduler, so an older continuation that has not
 * started yet is skipped.
 */
using System;
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.ViewModels;
using Plugin.Messaging;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR.Client;
using System.Threading;
using AutoGRAPHMobile.Server;
using Rg.Plugins.Popup.Extensions;
using XamarinLibrary.Logs;
using AutoGRAPHMobile.PopupPages;
using XamarinLibrary;
using MR.Gestures;
using DeviceOrientation.Forms.Plugin.Abstractions;
using AutoGRAPHMobile.Classes.Maps;
using NLog;
using AutoGRAPHMobile.MyElements;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Acr.UserDialogs;
using static AutoGRAPHMobile.App;
using FFImageLoading;
using AutoGRAPHMobile.Resources;
using AutoGRAPHMobile.Cells;
using AutoGRAPHMobile.Classes.DataTemplateSelectors;
using Newtonsoft.Json;

namespace AutoGRAPHMobile
{
    public partial class DetailPage : BaseContentPage
    {
        /// <summary>
        /// Current period (currentDate, startDate, endDate) shared by the date picker, every
        /// details request and the map parameters.
        /// </summary>
        DetailProps detailProps = new DetailProps();
        Car car;

        /// <summary>
        /// Stage whose details are shown; null means last-info mode, and GetDetails and
        /// ChangeCumulativeCell then do nothing.
        /// </summary>
        BaseDetail selectBaseDetail;

        /// <summary>
        /// Result groups of the last successful load. They are kept so OnAppearing can rebuild
        /// cells without a new request and so the select popup can list them. This is null while a
        /// load is pending, after an error, or when the load returned no groups.
        /// </summary>
        private ParamStageResult[] _lastParamStageResults;
        private DataTemplate _lastCustomCell;
        /// <summary>
        /// Name of the group last chosen with the select button. FindIdxButtonSelect matches it
        /// case-insensitively, so a reload for another date keeps the same group selected.
        /// </summary>
        string lastNameButtonSelect = string.Empty;
        /// <summary>
        /// Cumulative-cell setting used by the last load; OnAppearing compares it with the current
        /// setting to decide whether to rebuild.
        /// </summary>
        private bool showCumulativeCell = true;

        /// <summary>
        /// Starts false, so ChangeDetailDataTemplate changes the template selector only once the
        /// stored setting differs from this value.
        /// </summary>
        private bool _lineByLineDetailCell;
        DefaultItemView defaultItemView = new DefaultItemView();
        /// <summary>
        /// Non-null while the row detail popup is open; this blocks a second popup on repeated
        /// taps.
        /// </summary>
        DetailInfoPage detailInfoPageExt;
        /// <summary>
        /// Non-null while the group select popup is open; same guard as detailInfoPageExt.
        /// </summary>
        SelectPopupList<ParamStageResult> _selectStagesListExt;

        public DetailPage()
        {
            InitializeComponent();

            // The selector is assigned before ChangeDetailDataTemplate so the line-by-line setting
            // applies to the template in use.
            listView.ItemTemplate = _detailCellTemplateSelector;
            ChangeDetailDataTemplate();

            // The handler is detached while Date is set in code so the change does not fire
            // datePicker_DateSelected and start a second load. The same pattern recurs wherever
            // the picker is synced.
            datePicker.DateSelected -= datePicker_DateSelected;
            datePicker.Date = detailProps.currentDate;
            datePicker.DateSelected += datePicker_DateSelected;

            abViewTrack.callback = ViewTrackClicked;

            // Steps back one day and reloads; no lower bound is checked here.
            iDownDate.callback = () => { DateTime dt = detailProps.currentDate.AddDays(-1); detailProps.SetCurrentDate(dt); datePicker.DateSelected -= datePicker_DateSelected; datePicker.Date = detailProps.currentDate; datePicker.DateSelected += datePicker_DateSelected; GetDetails(); };

            iUpDate.callback = () =>
            {
                DateTime next = detailProps.currentDate.AddDays(1);
                // The next day is cut to midnight before the comparison. If the current date is 10
                // March 14:00, next is 11 March 00:00; with a last car time of 11 March 08:30 the
                // step is allowed, with 10 March 23:00 the tap does nothing.
                next = new DateTime(next.Year, next.Month, next.Day, 0, 0, 0, next.Kind);
                if (next <= car.GetLocalLastTime())
                {
                    detailProps.SetCurrentDate(next); datePicker.DateSelected -= datePicker_DateSelected; datePicker.Date = detailProps.currentDate; datePicker.DateSelected += datePicker_DateSelected; GetDetails();

                }
            };

            labelNoData.Text = AGResources.StringNoData.ToUpper();


            // Arrow taps scroll the stage bar; Init gives the arrow columns width only when there
            // are more than four stages.
            iStagesLeft.callback = () => { bStageSelector.ScrollLeft(); };
            iStagesRight.callback = () => { bStageSelector.ScrollRight(); };
        }

        /// <summary>
        /// One token source serves GetDetails, GetLastInfo and ChangeCumulativeCell. It is replaced
        /// on each load and cancelled in Dispose.
        /// </summary>
        CancellationTokenSource ctsGetLastInfoOrDetails = new CancellationTokenSource();
        /// <summary>
        /// Shared template selector; ChangeDetailDataTemplate switches it between detail cell
        /// layouts.
        /// </summary>
        DetailCellTemplateSelector _detailCellTemplateSelector = new DetailCellTemplateSelector();
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Settings can change on another page while this one is hidden, so the cell layout is
            // checked again each time the page appears.
            ChangeDetailDataTemplate();

            // If the cumulative-cell setting changed since the last load, existing groups are
            // rebuilt locally; with no groups a full reload is done.
            if (showCumulativeCell != SettingsClass.GetShowCumulativeCell())
            {
                if (_lastParamStageResults != null && _lastParamStageResults.Length > 0)
                    ChangeCumulativeCell(_lastParamStageResults);
                else
                    GetDetails();
            }

            // Orientation tracking is used only on iOS phones. The current orientation is applied
            // first, then later changes arrive through MessagingCenter.
            if (Device.RuntimePlatform == Device.iOS && Device.Idiom != TargetIdiom.Tablet)
            {
                IDeviceOrientation dev = DependencyService.Get<IDeviceOrientation>();
                ChangeOrientation(dev.GetOrientation());
                MessagingCenter.Subscribe<DeviceOrientationChangeMessage>(this, DeviceOrientationChangeMessage.MessageId, (message) =>
                {
                    ChangeOrientation(message.Orientation);
                });
            }

            // Scrolls the stage bar to its last element whenever the page appears.
            bStageSelector.ScrollToLastElement();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Mirrors the subscription condition in OnAppearing, so the handler is removed while
            // the page is hidden and is not added twice.
            if (Device.RuntimePlatform == Device.iOS && Device.Idiom != TargetIdiom.Tablet)
            {
                MessagingCenter.Unsubscribe<DeviceOrientationChangeMessage>(this, DeviceOrientationChangeMessage.MessageId);
            }
        }

        /// <summary>
        /// Must be called before the page is used. It stores the references that map navigation and
        /// loading depend on, then selects a stage, which triggers the first load.
        /// </summary>
        internal void Init(Account account, Car car, IMapPage globalMapPage, MainPageCS masterDetail)
        {
            _masterDetail = masterDetail;
            _account = account;
            _globalMapPage = globalMapPage;
            this.car = car;

            if (globalMapPage != null)
            {
                // On iOS, the date picker loses focus when the map selector is shown; this handler
                // is detached in Dispose.
                globalMapPage.ShowSelectorMaps += DatePickerUnfocus;
            }

            lTitlePage.Text = car.name;
            // The plate label is hidden when the car has no plate number.
            lCommentPage.IsVisible = !string.IsNullOrEmpty(car.gosNumber);
            lCommentPage.Text = car.gosNumber;

            IDeviceOrientation dev = DependencyService.Get<IDeviceOrientation>();
            ChangeOrientation(dev.GetOrientation());

            BaseDetail[] arrayStageDetail;
            string imageSelectedInfo, imageDeselectedInfo;
            // Stages supplied by the car take precedence. Otherwise four standard stages are
            // built; only the refill stage brings its own cell template and button view.
            if (car.arrayExternalStages != null)
            {
                arrayStageDetail = car.arrayExternalStages;
                imageDeselectedInfo = "InfoNew.png";
                imageSelectedInfo = "InfoNew.png";

                App.LoggingService.Info(string.Format("DetailPage: {0} {1}", car.ToString(), car.GetAllNameStagesString()));
            }
            else
            {
                imageSelectedInfo = "ic_tab_info_y.png";
                imageDeselectedInfo = "ic_tab_info.png";

                arrayStageDetail = new BaseDetail[]
                        {
                            new StandartStages(account, "InfoTrips", "StatusIcons/Trips", "ic_tab_trips.png", "ic_tab_trips_y.png", null, null),
                            new StandartStages(account, "InfoStops", "StatusIcons/Park 1", "ic_tab_parks.png", "ic_tab_parks_y.png", null, null),
                            new StandartStages(account, "InfoCP", "StatusIcons/Geo zone 2", "ic_tab_points.png", "ic_tab_points_y.png", null, null),
                                new StandartStages(account,"InfoRefills", "StatusIcons/Fuel up 1", "ic_tab_refill.png","ic_tab_refill_y.png" , new DataTemplate(typeof(FuelItemCell)),new FuelItemView()),
                        };
                App.LoggingService.Info(string.Format("DetailPage: {0} arrayExternalStages = null", car.ToString()));
            }

            int countSteps;
            // With more than four stages, both arrow columns take star width and the selector gets
            // a step count of 4 on tablets and 5 on phones. With four or fewer stages, the arrows
            // collapse to zero width and the step count is 5.
            if (arrayStageDetail.Length > 4)
            {
                ColumnStagesLeft.Width = new GridLength(1, GridUnitType.Star);
                ColumnStagesRight.Width = new GridLength(1, GridUnitType.Star);
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    countSteps = 4;
                }
                else
                {
                    countSteps = 5;
                }
            }
            else
            {
                ColumnStagesLeft.Width = new GridLength(0, GridUnitType.Absolute);
                ColumnStagesRight.Width = new GridLength(0, GridUnitType.Absolute);
                countSteps = 5;
            }

            // The day defaults to the car's last local time, and the same value becomes the
            // picker's maximum date.
            detailProps.SetCurrentDate(car.GetLocalLastTime()); datePicker.DateSelected -= datePicker_DateSelected; datePicker.Date = detailProps.currentDate; datePicker.DateSelected += datePicker_DateSelected;
            datePicker.MaximumDate = detailProps.currentDate;

            // --- выбрать текущую detail

            BaseDetail currentBaseDetail = SettingsClass.GetCurrentDetail();

            // Array.IndexOf compares with the type's equality. If the saved stage is not among the
            // current stages, the result is -1 and the page opens in last-info mode.
            int idxCurrent = Array.IndexOf(arrayStageDetail, currentBaseDetail);

            // Date-time selector changes reach EventEditDate; this subscription is removed in
            // Dispose.
            MessagingCenter.Subscribe<SelectorDateTimeHandler, SelectorDateTimeSpan>(this, "EventChangeDateTime", EventEditDate);

            // When the shared selector is in period mode, its start and end replace the single day
            // before the first load.
            if (!SelectorDateTimeService.GetDay())
            {
                DetailProps dtCur = SelectorDateTimeService.GetDateTime();
                detailProps.SetStartEnd(dtCur.startDate, dtCur.endDate); datePicker.DateSelected -= datePicker_DateSelected; datePicker.Date = detailProps.currentDate; datePicker.DateSelected += datePicker_DateSelected;
            }


            // The selector must be initialised before SetSelectIndex below.
            bStageSelector.Init(arrayStageDetail, imageSelectedInfo, imageDeselectedInfo, countSteps);

            // ChangeStageClick starts the first load: GetDetails for a stage, GetLastInfo for
            // none.
            if (idxCurrent > -1)
            {
                bStageSelector.SetSelectIndex(idxCurrent);
                ChangeStageClick(arrayStageDetail[idxCurrent]);
            }
            else
            {
                bStageSelector.SetSelectIndex(-1);
                ChangeStageClick(null);
            }
        }

        /// <summary>
        /// Font sizes come from application resources, which must hold double values under these
        /// keys for the casts to succeed.
        /// </summary>
        private void ChangeOrientation(DeviceOrientations deviceOrientations)
        {

            if (deviceOrientations == DeviceOrientations.Landscape)
            {
                lTitlePage.FontSize = (double)Xamarin.Forms.Application.Current.Resources["TextSizeTitleLandscape"];
                lCommentPage.FontSize = (double)Xamarin.Forms.Application.Current.Resources["TextSizeCommentLandscape"];
            }
            else
            {
                lTitlePage.FontSize = (double)Xamarin.Forms.Application.Current.Resources["TextSizeTitlePortrait"];
                lCommentPage.FontSize = (double)Xamarin.Forms.Application.Current.Resources["TextSizeCommentPortrait"];
            }
        }

        private void BStageSelector_OnStageClicked(object sender, BarStageClickedEventArgs e)
        {
            // Logs the selection before loading the clicked stage.
            NavigationLogging("OnStageClicked", ChangeUiActionType.Select);
            ChangeStageClick(e.Bd);
        }

        /// <summary>
        /// In day mode, the date is taken from the picker and the event's dates are not used. In
        /// period mode, the event's range is stored and the picker is synced.
        /// </summary>
        private void EventEditDate(SelectorDateTimeHandler sender, SelectorDateTimeSpan args)
        {
            DateTime startDt = args.StartDate;
            DateTime endDt = args.EndDate;

            if (sender.IsDay)
            {
                detailProps.SetCurrentDate(datePicker.Date);
                GetDetails();
            }
            else
            {
                detailProps.SetStartEnd(startDt, endDt); datePicker.DateSelected -= datePicker_DateSelected; datePicker.Date = detailProps.currentDate; datePicker.DateSelected += datePicker_DateSelected;
                GetDetails();
            }
        }

        /// <summary>
        /// Loads the selected stage for the current period through LoaderDetail. The result then
        /// fills the select button and the list on the UI thread.
        /// </summary>
        private void GetDetails()
        {
            // Records the setting used for this load so OnAppearing can detect a later change.
            showCumulativeCell = SettingsClass.GetShowCumulativeCell();
            if (selectBaseDetail != null)
            {
                // Cleared before the request, so a failed or skipped load leaves no old groups for
                // the select popup or a cumulative rebuild.
                _lastParamStageResults = null;
                _lastCustomCell = null;

                // Captured now for the error log, because the selected stage may change before the
                // continuation runs.
                string pathDetails = selectBaseDetail.ToString();

                // Taken on the calling UI thread so the continuation below may touch views.
                TaskScheduler uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

                // Cancelling only stops a pending continuation. The loader call itself receives no
                // token, so only the newest request updates the list.
                ctsGetLastInfoOrDetails.Cancel();
                ctsGetLastInfoOrDetails = new CancellationTokenSource();

                vwLoading.SetActivityIndicator(AGResources.StringLoading);
                vwLoading.IsVisible = true;

                LoaderDetail loaderDetail = new LoaderDetail();
                loaderDetail.GetDetails(
                    selectBaseDetail,
                    GoToMap,
                    this.car.id,
                    detailProps.startDate,
                    detailProps.endDate,
                    showCumulativeCell
                    ).ContinueWith(antecedent =>
               {
                   var getDetailsResult = antecedent.Result;
                   if (getDetailsResult.IsError)
                   {
                       labelNoData.IsVisible = false;
                       buttonSelect.IsVisible = false;
                       listView.ItemsSource = null;

                       App.LoggingService.Error(string.Format("GetDetails: {0} {1}", pathDetails, getDetailsResult.StrError));

                       ManagerUserDialogs.UserDialogsInstanceAlert(getDetailsResult.StrError, AGResources.StringError);
                   }
                   else
                   {
                       // Group 0 is shown when the select button is hidden or no saved name
                       // matches.
                       int idxParamStageResultChoosen = 0;

                       // An empty group array is turned into null, so later code tests only for
                       // null.
                       _lastParamStageResults = getDetailsResult.paramStageResult != null && getDetailsResult.paramStageResult.Length > 0
                           ? getDetailsResult.paramStageResult
                           : null;
                       _lastCustomCell = getDetailsResult.customCell;

                       if (getDetailsResult.IsVisibleSelect)
                       {
                           buttonSelect.ExternalControl = getDetailsResult.externalButtonView != null ? getDetailsResult.externalButtonView : defaultItemView;

                           buttonSelect.IsVisible = true;
                           
                           // Keeps the earlier choice by name. For example, with the previous name
                           // "Fuel" and new groups ["All", "fuel"], index 1 is chosen.
                           idxParamStageResultChoosen = FindIdxButtonSelect(getDetailsResult.paramStageResult, lastNameButtonSelect);
                           lastNameButtonSelect = getDetailsResult.paramStageResult[idxParamStageResultChoosen].Name;
                           buttonSelect.BindingContext = getDetailsResult.paramStageResult[idxParamStageResultChoosen];

                           // The callback reads the fields at tap time, so the popup lists
                           // whatever the latest load stored.
                           buttonSelect.callback = () =>
                           {
                               CreateSelectPopupList(_lastParamStageResults, _lastCustomCell, uiTaskScheduler);
                           };
                       }
                       else
                       {
                           buttonSelect.IsVisible = false;
                       }

                       // With no groups, the null-conditional yields null items, which shows the
                       // no-data label and empties the list.
                       StageResultItem[] itemsParamStageResult = _lastParamStageResults?[idxParamStageResultChoosen].Items;

                       labelNoData.IsVisible = itemsParamStageResult == null || itemsParamStageResult.Length < 1;

                       listView.ItemsSource = itemsParamStageResult;
                   }

                   // Rows are sized after every result: the date row is 50 in day mode and 0
                   // otherwise, the select row is 84 when the button is visible.
                   datePanel.IsVisible = SelectorDateTimeService.GetDay();
                   datePanelRow.Height = (datePanel.IsVisible ? 50 : 0);
                   buttonSelectRow.Height = (buttonSelect.IsVisible ? 84 : 0);

                   vwLoading.IsVisible = false;

               }, ctsGetLastInfoOrDetails.Token, TaskContinuationOptions.None, uiTaskScheduler);
            }
        }

        /// <summary>
        /// Last-info mode: loads the car's current state list with the account's request parameters
        /// and shares the token handling of GetDetails.
        /// </summary>
        private void GetLastInfo()
        {
            _lastParamStageResults = null;
            _lastCustomCell = null;

            TaskScheduler uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            ctsGetLastInfoOrDetails.Cancel();
            ctsGetLastInfoOrDetails = new CancellationTokenSource();
            vwLoading.SetActivityIndicator(AGResources.StringLoading);
            vwLoading.IsVisible = true;

            AGRequestParam agRequestParam = new AGRequestParam(_account);

            LoaderDetail loaderDetail = new LoaderDetail();
            loaderDetail.GetLastInfo(car, agRequestParam).ContinueWith(antecedent =>
            {
                var getLastInfoResult = antecedent.Result;

                // A null result leaves the list unchanged. On error, the returned items are still
                // shown before the alert.
                if (getLastInfoResult != null)
                {
                    listViewLastInfo.ItemsSource = getLastInfoResult.arrayJLastInfoItem;
                    if (getLastInfoResult.IsError)
                    {
                        App.LoggingService.Error(string.Format("GetLastInfo: {0}", getLastInfoResult.StrError));
                        ManagerUserDialogs.UserDialogsInstanceAlert(getLastInfoResult.StrError, AGResources.StringError);
                    }
                }

                vwLoading.IsVisible = false;

            }, ctsGetLastInfoOrDetails.Token, TaskContinuationOptions.None, uiTaskScheduler);
        }

        /// <summary>
        /// Rebuilds cells of already loaded groups for the current cumulative setting without
        /// requesting the period again; the overlay shows the update text.
        /// </summary>
        private void ChangeCumulativeCell(ParamStageResult[] paramStageResults)
        {
            showCumulativeCell = SettingsClass.GetShowCumulativeCell();
            if (selectBaseDetail != null)
            {
                TaskScheduler uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

                ctsGetLastInfoOrDetails.Cancel();
                ctsGetLastInfoOrDetails = new CancellationTokenSource();

                vwLoading.SetActivityIndicator(AGResources.StringUpdate);
                vwLoading.IsVisible = true;

                LoaderDetail loaderDetail = new LoaderDetail();
                loaderDetail.ChangeCumulativeCell(
                    paramStageResults,
                    GoToMap,
                    selectBaseDetail.iamgeItemDefault,
                    showCumulativeCell
                    ).ContinueWith(antecedent =>
                    {
                        // Replaces the stored groups with the rebuilt ones; _lastCustomCell stays
                        // as set by the last full load.
                        _lastParamStageResults = antecedent.Result;

                        // Keeps the group chosen by name, the same way GetDetails does.
                        var idxParamStageResultChoosen = FindIdxButtonSelect(_lastParamStageResults, lastNameButtonSelect);

                        StageResultItem[] itemsParamStageResult = _lastParamStageResults?[idxParamStageResultChoosen].Items;

                        labelNoData.IsVisible = itemsParamStageResult == null || itemsParamStageResult.Length < 1;

                        listView.ItemsSource = itemsParamStageResult;

                        vwLoading.IsVisible = false;
                    }, ctsGetLastInfoOrDetails.Token, TaskContinuationOptions.None, uiTaskScheduler);
            }
        }

        #region RefreshLastInfo
        /// <summary>
        /// Opens the detail popup for the tapped row, at most one at a time. Failures in either the
        /// synchronous or the asynchronous step restore the master pane and clear the guard field.
        /// </summary>
        void listView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection lets the same row be tapped again.
            listView.SelectedItem = null;

            DatePickerUnfocus(this, EventArgs.Empty);

            try
            {
                if (detailInfoPageExt == null)
                {
                    var stageResultItem = e.Item as StageResultItem;

                    NavigationLogging("DetailInfoPageExt", ChangeUiActionType.OnClick);

                    detailInfoPageExt = new DetailInfoPage(stageResultItem);

                    detailInfoPageExt.Init(GoToMap);

                    // Closing clears the guard field so the next tap can open a new popup.
                    detailInfoPageExt.ClosePopup += (_sender, _e) =>
                    {
                        MasterDetailPresentedTrueTablet();

                        detailInfoPageExt = null;

                        NavigationLogging("DetailInfoPageExt", ChangeUiActionType.Close);
                    };

                    // The tablet master pane is hidden while the popup is shown, unless it is
                    // pinned beside the detail. Every exit path restores it.
                    MasterDetailPresentedFalseTablet();
                    // A failed push is reported through the task rather than the catch block, so
                    // the continuation performs the same cleanup.
                    Navigation.PushPopupAsync(detailInfoPageExt).ContinueWith(resPush =>
                    {
                        var exceptionPush = resPush?.Exception;
                        if (exceptionPush != null)
                        {
                            MasterDetailPresentedTrueTablet();

                            detailInfoPageExt = null;

                            App.LoggingService.Error(exceptionPush.Message);
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            catch (Exception ex)
            {
                // Covers exceptions thrown before the push task exists.
                MasterDetailPresentedTrueTablet();

                detailInfoPageExt = null;

                App.LoggingService.Error(string.Format("DetailPage listView_ItemTapped: {0}", ex.Message));
            }
        }
        #endregion RefreshLastInfo

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        private void datePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // A date chosen by the user becomes the current day and triggers a reload.
            detailProps.SetCurrentDate(e.NewDate);
            GetDetails();
        }


        /// <summary>
        /// Shows the track for the whole current period. A shared map page just gets the new URL;
        /// otherwise a map page is created and pushed, and while _childPage is set the tap does
        /// nothing.
        /// </summary>
        private void ViewTrackClicked()
        {
            if (_globalMapPage != null)
            {
                var param = new TrackParamMapPage(car.id, detailProps.startDate, detailProps.endDate);
                _globalMapPage.SetCurrentUrl(RequestBuilder.getUrlAddressForTrack(_account, car, detailProps),
                                                    _account,
                                                    param,
                                                    car.name,
                                                    car.gosNumber,
                                                    car);
            }
            else if (_childPage == null)
            {
                var param = new TrackParamMapPage(car.id, detailProps.startDate, detailProps.endDate);
                IMapPage mp = MapScriptToWeb.GetMapPage(RequestBuilder.getUrlAddressForTrack(_account, car, detailProps),
                                                    _account,
                                                    param,
                                                    car.name,
                                                    car.gosNumber,
                                                    car,
                                                    _masterDetail);
                _childPage = mp.GetPage();
                NavigationPushAsync(_childPage);
            }
        }

        /// <summary>
        /// Callback given to the loaders and the detail popup. An item with Index above -1 opens
        /// the map on its own stage, status, dates and coordinates; other items use the whole
        /// period.
        /// </summary>
        void GoToMap(StageResultItem stageResultItem)
        {

            if (_globalMapPage != null)
            {
                var param = stageResultItem.Index > -1
                    ? new TrackParamMapPage(car.id, stageResultItem.Parent.NameStage, stageResultItem.Status, stageResultItem.GetStartDate(), stageResultItem.GetEndDate(), stageResultItem.GetLat(), stageResultItem.GetLng())
                    : new TrackParamMapPage(car.id, detailProps.startDate, detailProps.endDate);

                _globalMapPage.SetCurrentUrl(RequestBuilder.getUrlAddressForTrack(_account, car, detailProps),
                                            _account,
                                            param,
                                            car.name,
                                            car.gosNumber,
                                            car);

            }
            else if (_childPage == null)
            {
                TrackParamMapPage param = stageResultItem.Index > -1
                     ? new TrackParamMapPage(car.id, stageResultItem.Parent.NameStage, stageResultItem.Status, stageResultItem.GetStartDate(), stageResultItem.GetEndDate(), stageResultItem.GetLat(), stageResultItem.GetLng())
                     : new TrackParamMapPage(car.id, detailProps.startDate, detailProps.endDate);
                IMapPage mp = MapScriptToWeb.GetMapPage(RequestBuilder.getUrlAddressForTrack(_account, car, detailProps),
                                                        _account,
                                                        param,
                                                        car.name,
                                                        car.gosNumber,
                                                        car,
                                                        _masterDetail);
                _childPage = mp.GetPage();
                NavigationPushAsync(_childPage);
            }
        }

        /// <summary>
        /// Switches between the stage list and the last-info panel. It saves the choice so Init can
        /// restore it, then starts the matching load.
        /// </summary>
        private void ChangeStageClick(BaseDetail currentButtonBaseDetail)
        {
            if (currentButtonBaseDetail != null)
            {


                slStages.IsVisible = true;
                slInfo.IsVisible = false;

                selectBaseDetail = currentButtonBaseDetail;
                SettingsClass.SaveCurrentDetail(selectBaseDetail);
                GetDetails();
            }
            else
            {

                slStages.IsVisible = false;
                slInfo.IsVisible = true;

                selectBaseDetail = null;
                SettingsClass.SaveCurrentDetail(null);
                GetLastInfo();
            }
        }

        #region Refresh

        private void listViewLastInfo_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Only clears the selection, so tapping a last-info row has no other effect.
            listViewLastInfo.SelectedItem = null;
        }

        private void listView_Refreshing(object sender, EventArgs e)
        {
            // The pull indicator is reset at once; progress is then shown by the loading overlay.
            listView.IsRefreshing = false;

            GetDetails();
        }

        private void listViewLastInfo_RefreshingLastInfo(object sender, EventArgs e)
        {
            listViewLastInfo.IsRefreshing = false;

            GetLastInfo();
        }
        #endregion

        /// <summary>
        /// Returns the index of the first group whose name matches case-insensitively through
        /// ToLower. It returns 0 for an empty name, a null array or no match.
        /// </summary>
        private int FindIdxButtonSelect(ParamStageResult[] paramStageResults, string nameButtonSelect)
        {
            int idx = 0;
            if (!string.IsNullOrEmpty(nameButtonSelect) && paramStageResults != null)
            {
                for (int i = 0; i < paramStageResults.Length; i++)
                {
                    string name = paramStageResults[i].Name;
                    if (!string.IsNullOrEmpty(name) && name.ToLower() == nameButtonSelect.ToLower())
                    {
                        idx = i;
                        break;
                    }
                }
            }

            return idx;
        }

        /// <summary>
        /// Opens a popup listing the groups; picking one swaps the list contents without a new
        /// request.
        /// </summary>
        private void CreateSelectPopupList(ParamStageResult[] paramStageResults, DataTemplate customCell, TaskScheduler uiTaskScheduler)
        {
            try
            {
                if (_selectStagesListExt == null)
                {
                    // The button stays disabled until the push completes, so a double tap cannot
                    // push two popups.
                    buttonSelect.IsEnabled = false;

                    NavigationLogging("SelectPopupList", ChangeUiActionType.OnClick);

                    _selectStagesListExt = new SelectPopupList<ParamStageResult>(string.Empty, Color.Black, paramStageResults, "Name", AGResources.StringCancel.ToUpper(), customCell)
                    {
                        ImageButtonClose = "buttonLogin.png",
                        TextColorClose = (Color)App.Current.Resources["TextColorButton"],
                    };

                    // Remembers the picked name so later reloads and cumulative rebuilds keep this
                    // group.
                    _selectStagesListExt.resultItemSelect = itemSel =>
                    {
                        lastNameButtonSelect = itemSel.Name;
                        buttonSelect.BindingContext = itemSel;

                        listView.ItemsSource = itemSel.Items;

                        labelNoData.IsVisible = itemSel.Items == null || itemSel.Items.Length < 1;

                    };

                    _selectStagesListExt.ClosePopup += (_sender, _e) =>
                    {
                        MasterDetailPresentedTrueTablet();

                        _selectStagesListExt = null;
                        NavigationLogging("SelectPopupList", ChangeUiActionType.Close);
                    };

                    MasterDetailPresentedFalseTablet();
                    Navigation.PushPopupAsync(_selectStagesListExt).ContinueWith(ant =>
                    {
                        // Re-enabled after the push whether it succeeded or not.
                        buttonSelect.IsEnabled = true;

                        var exceptionPush = ant?.Exception;
                        if (exceptionPush != null)
                        {

                            MasterDetailPresentedTrueTablet();

                            _selectStagesListExt = null;

                            App.LoggingService.Error(exceptionPush.Message);
                        }
                    }, uiTaskScheduler);
                }
            }
            catch (Exception ex)
            {
                // Restores the button and master pane if creating or pushing the popup throws
                // synchronously.
                buttonSelect.IsEnabled = true;

                MasterDetailPresentedTrueTablet();

                _selectStagesListExt = null;

                App.LoggingService.Error(string.Format("DetailPage buttonSelect: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Unfocuses the date picker on iOS only; called before popups open and when the map
        /// selector shows.
        /// </summary>
        private void DatePickerUnfocus(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                datePicker.Unfocus();
            }
        }

        /// <summary>
        /// Applies the line-by-line cell setting. Resetting ItemsSource to null and back makes the
        /// list recreate its cells with the new template.
        /// </summary>
        void ChangeDetailDataTemplate()
        {
            bool lineByLineDetailCell = SettingsClass.GetLineByLineDetail();
            if (_lineByLineDetailCell != lineByLineDetailCell)
            {
                _lineByLineDetailCell = lineByLineDetailCell;
                _detailCellTemplateSelector.ChangeDetailCell(lineByLineDetailCell);
                var items = listView.ItemsSource;
                listView.ItemsSource = null;
                listView.ItemsSource = items;
            }
        }

        /// <summary>
        /// Removes the date-time subscription and clears the child map page. It also cancels any
        /// pending load continuation and detaches the map selector handler added in Init.
        /// </summary>
        public override void Dispose()
        {
            MessagingCenter.Unsubscribe<SelectorDateTimeHandler, SelectorDateTimeSpan>(this, "EventChangeDateTime");

            ClearChildPage();
            ctsGetLastInfoOrDetails.Cancel();

            if (_globalMapPage != null)
            {
                _globalMapPage.ShowSelectorMaps -= DatePickerUnfocus;
            }
        }
    }
}
