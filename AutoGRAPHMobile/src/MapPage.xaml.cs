/*
 * Hosts a web-based map and keeps its query string, map choice and side settings panel in step
 * with the user's settings. Construction builds a two-line title bar on phones, wraps mapView in a
 * MapScriptToWeb helper, creates the settings panel and wires the toolbar callbacks. The host then
 * calls IMapPage.SetCurrentUrl with the account, car, track and titles. That call stores this
 * state, resets the script helper and hands mapView a base url together with UrlWithMap, which
 * appends the map, flag bits and stage names. OnAppearing and OnDisappearing pair up the
 * orientation, volume-button and master-detail gesture hooks. The map chooser popup and the
 * location request then talk to the page through mapScriptToWeb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;

using XamarinLibrary;
using XamarinLibrary.Logs;
using XamarinLibrary.Dependency;

using Plugin;
using Plugin.Settings;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

using Rg.Plugins.Popup.Extensions;
using AutoGRAPHMobile.Cells;
using Acr.UserDialogs;
using System.Threading;
using AutoGRAPHMobile.MyElements;
using System.Runtime;
using DeviceOrientation.Forms.Plugin.Abstractions;
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Classes.Maps;
using AutoGRAPHMobile.ViewModels;
using XamarinCustomRenderers;
using AutoGRAPHMobile.Resources;
using AutoGRAPHMobile.Server;

namespace AutoGRAPHMobile
{
    public partial class MapPage : BaseContentPage, IMapPage
    {
        #region events

        //Событие для обработки кнопки выбора карт
        public event EventHandler ShowSelectorMaps;

        #endregion

        //Класс работы с натиском кнопок регулировки громкости
        IManagerVolumeUpDownButtons managerVolumeUpDown = DependencyService.Get<IManagerVolumeUpDownButtons>();

        //Класс работы с Geolocator
        IManagerLocation managerLocation = DependencyService.Get<IManagerLocation>();

        //Панель, появляющаяся с правой стороны, из которой можно управлять картой и отображением различных свойств карты
        MapMenuSettingsView _panel;

        //Скрипт для проигрывания в WebView карт
        private MapScriptToWeb mapScriptToWeb;

        /// <summary>
        /// Null until SetCurrentUrl restores a saved map or the user picks one in the chooser;
        /// UrlWithMap falls back to the account's first map while it is null.
        /// </summary>
        private MapData currentMap;

        //Заголовок элемента отображения карты
        private Label lTitlePage;
        /// <summary>
        /// Both header labels stay null on tablets because InitControl builds them only for other
        /// idioms, so SetCurrentUrl and ChangeOrientation check them before use.
        /// </summary>
        private Label lCommentPage;

        //Все имена этапов для текущего автомобиля
        private string[] allNameStages = new string[0];

        //Класс для отображения выбора карт
        SelectPopupList<ViewModels.Map> selectPopupListMapExt;

        #region Initialization

        public MapPage()
        {
            InitializeComponent();

            InitControl();
        }

        /// <summary>
        /// The master-detail page is kept so OnAppearing and OnDisappearing can switch its
        /// gestures; the parameterless constructor does not set it here, and the null checks then
        /// skip those calls.
        /// </summary>
        public MapPage(MainPageCS masterDetail)
        {
            InitializeComponent();

            _masterDetail = masterDetail;

            InitControl();
        }

        /// <summary>
        /// Инициализация элементов управления
        /// </summary>
        private void InitControl()
        {
            // The bar title is left empty; on phones the custom title view built below shows the
            // title and comment instead.
            Title = string.Empty;

            if (Device.Idiom != TargetIdiom.Tablet)
            {
                //Заголовок карты
                Grid gr = new Grid()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    RowSpacing = 0,
                    Margin = Device.RuntimePlatform == Device.iOS ? new Thickness(20, 0, 0, 0) : new Thickness(0, 0, 0, 0),
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) }
                    },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition{ Height = new GridLength(0, GridUnitType.Auto) },
                        new RowDefinition{ Height = new GridLength(0, GridUnitType.Auto) },
                    }
                };

                // The placeholder texts of both labels are replaced by SetCurrentUrl.
                lTitlePage = new Label()
                {
                    Text = "Титл",
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = (Color)Xamarin.Forms.Application.Current.Resources["BarTextColor"],
                    FontSize = (double)Xamarin.Forms.Application.Current.Resources["TextSizeTitlePortrait"]
                };
                lCommentPage = new Label()
                {
                    Text = "Комент",
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = (Color)Xamarin.Forms.Application.Current.Resources["BarTextColor"],
                    FontSize = (double)Xamarin.Forms.Application.Current.Resources["TextSizeCommentPortrait"]
                };
                //Это должно быть в конструкторе поскольку при вызове OnAppearing() ошибка Exception has been thrown by the target of an invocation. InnerException: join platform view with bare virtual view?
                gr.Children.Add(lTitlePage, 0, 0);
                gr.Children.Add(lCommentPage, 0, 1);

                // The grid replaces the standard navigation bar title for this page.
                NavigationPage.SetTitleView(this, gr);
            }
            
            // Created before CreatePanel; the same helper is later handed to the panel in
            // SetCurrentUrl and used by the zoom, map-change and location code.
            mapScriptToWeb = new MapScriptToWeb(mapView);

            CreatePanel();

            //Click сработал на кнопке Показать моё местоположение
            tbiMyLocation.callback = () => {
                NavigationLogging("bMyLocation", ChangeUiActionType.Button);
                // RequestMyLocation is passed to the location manager as a callback; when the
                // check returns false, the request is made here directly.
                if (!managerLocation.CheckLocationManager(RequestMyLocation))
                {
                    RequestMyLocation();
                }
            };
            //Click сработал на кнопку для показа настроек карт
            tbiSettingsMap.callback = () =>
            {
                NavigationLogging("bMapSettings", ChangeUiActionType.Button);
                //Сейчас Click обрабатывается в ios в BaseContentPage потому что там используется SwipeGestureRecognizer из библиотеки из-за чего он не вызывается здесь
                _panel.AnimatePanel(true);
            };
            //Click сработал на обновить карту
            tbiRefreshMap.callback = () =>
            {
                NavigationLogging("bRefreshMap", ChangeUiActionType.Button); 
                // Reloads the web view with whatever address mapView currently holds.
                mapView.Refresh();
            };
        }
        #endregion

        private void MapView_AgMapLongTap(object sender, AgMapLongTapEventArgs e)
        {
            // Passes the tapped coordinates, with the location manager, to ExternalApps.Call.
            ExternalApps.Call(this, managerLocation, e.Lat, e.Lng);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.Idiom != TargetIdiom.Tablet)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    IDeviceOrientation deviceOrientation = DependencyService.Get<IDeviceOrientation>();
                    // On iOS the current orientation is applied once before subscribing, so the
                    // font sizes are right even if no change message arrives.
                    ChangeOrientation(deviceOrientation.GetOrientation());
                    //Изменение ориентации экрана
                    MessagingCenter.Subscribe<DeviceOrientationChangeMessage>(this, DeviceOrientationChangeMessage.MessageId, (message) =>
                    {
                        ChangeOrientation(message.Orientation);
                    });
                }

                // Subscription depends on the setting, but OnDisappearing unsubscribes on every
                // non-tablet device regardless of it.
                if (SettingsClass.GetUseVolumeButtons())
                {
                    //Страница подписалась на события работы с кнапками регулировки громкости
                    managerVolumeUpDown.SubscribeVolumeUpDownButtons(EventVolumeUpDownButtons);
                }
            }

            // Gestures are disabled here and re-enabled in OnDisappearing, so the two calls always
            // come in pairs for this page.
            if (_masterDetail != null)
                _masterDetail.GestureDisabled();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Device.Idiom != TargetIdiom.Tablet)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    MessagingCenter.Unsubscribe<DeviceOrientationChangeMessage>(this, DeviceOrientationChangeMessage.MessageId);
                }

                //Страница отписалась от событий работы с кнапками регулировки громкости
                managerVolumeUpDown.UnsubscribeVolumeUpDownButtons(EventVolumeUpDownButtons);
            }

            if(_masterDetail != null)
                _masterDetail.GestureEnabled();
        }

        /// <summary>
        /// IMapPage.SetCurrentUrl
        /// </summary>
        void IMapPage.SetCurrentUrl(string url, Account account, TrackParamMapPage trackParam, string title, string comment, Car car)
        {
            // Any failure below is shown as a toast, logged and rethrown to the caller.
            try
            {
                if (car != null)
                {
                    App.LoggingService.Info($"Map: {car.ToString()} {car.GetAllNameStagesString()}");
                    // Stage names are replaced on each call; without a car the empty array makes
                    // UrlWithMap send an empty stages value.
                    allNameStages = car.GetAllNameStages();
                }
                else
                {
                    App.LoggingService.Info($"Map without car");
                    allNameStages = new string[0];
                }

                if (lTitlePage != null)
                    lTitlePage.Text = title;

                if (lCommentPage != null)
                {
                    lCommentPage.Text = comment;
                    // The comment line is hidden when the comment is null or empty, so the title
                    // then stands alone.
                    lCommentPage.IsVisible = !string.IsNullOrEmpty(comment);
                }

                IDeviceOrientation deviceOrientation = DependencyService.Get<IDeviceOrientation>();
                // Font sizes are set again here for the current orientation, because the titles
                // have just changed.
                ChangeOrientation(deviceOrientation.GetOrientation());
                
                //Запомнить аккаунт
                this._account = account;

                //Разрешено ли кэширование карт
                bool mapCache = account.IsCommercialVersion ? SettingsClass.GetMapCache() : false;
                mapView.SetMapCache(mapCache);
                App.LoggingService.Info($"mapView.SetMapCache({mapCache.ToString()})");

                //Действия для генерации скрипта выполняющего проигрывание карт с urls полученных с сервера
                mapScriptToWeb.ResetNavigated();

                //Запомнить трек
                if (trackParam != null)
                    mapScriptToWeb.SetTrackParam(trackParam);

                //Текущая карта
                MapData mapDataCurrent = SettingsClass.GetCurrentMap();
                //Текущая карта была загружена ранее и она входит в список доступных карт, установить её как текущую карту
                if (mapDataCurrent != null && account.maps.Contains(new ViewModels.Map(mapDataCurrent)))
                {
                    currentMap = mapDataCurrent;
                    tbiChangeMap.Text = mapDataCurrent.name;
                }
                
                // UrlWithMap is passed as a function rather than applied here, so the final query
                // uses the settings and currentMap as they are when mapView builds it.
                mapView.SetStrUrl(url, UrlWithMap);

                //Передать объекты и действия элементам управления
                _panel.Init(mapScriptToWeb, account, allNameStages);
            }
            catch (Exception ex)
            {
                DependencyService.Get<IManagerToast>().Toast(ex.Message);
                App.LoggingService.Error($"setCurrentUrl: {ex.Message}");
                throw;
            }
        }
        #region Events Handler

        //Обработка событий регулировки громкости устройства
        private void EventVolumeUpDownButtons(object sender, VolumeUpDownEventArgs e)
        {
            // Only events with keyDownUp set are acted on; all others are ignored.
            if (e.keyDownUp)
            {
                switch (e.typeVolumeButton)
                {
                    case TypeVolumeButton.Down:
                        NavigationLogging("VolumeDownButton", ChangeUiActionType.Button);
                        // The volume-down key zooms out and the volume-up key zooms in, through
                        // the script helper rather than by reloading the page.
                        mapScriptToWeb.zoomOut();
                        break;
                    case TypeVolumeButton.Up:
                        NavigationLogging("VolumeUpButton", ChangeUiActionType.Button);
                        mapScriptToWeb.zoomIn();
                        break;
                }
            }
        }

        //Обработка событий webView при навигации системы но к реальному изменению страницы не приводит!

        private void MapView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            App.LoggingService.Info($"Map Navigating");
        }

        private void MapView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Tells the script helper that the page has loaded, pairing with ResetNavigated in
            // SetCurrentUrl.
            mapScriptToWeb.Navigated();
            App.LoggingService.Info($"Map Navigated Result={e.Result.ToString()}");
        }

        private void MapView_ErrorNavigated(object sender, WebErrorEventArgs e)
        {
            App.LoggingService.Error($"Map ErrorNavigated TypeError={e.TypeError.ToString()} Message={e.Message}");
        }

        //Выбор карт
        private void TbiChangeMap_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The field doubles as a guard against opening a second chooser: it is non-null
                // while a popup is open and is reset on close, on a failed push and in the catch
                // block.
                if (selectPopupListMapExt == null)
                {
                    //Добавить карты если они есть
                    ShowSelectorMaps?.Invoke(this, EventArgs.Empty);

                    //Logging
                    NavigationLogging("SelectPopupListMapExt", ChangeUiActionType.ButtonPopuped);

                    // The list shown is _account.maps as it stands after the ShowSelectorMaps
                    // handlers have run.
                    selectPopupListMapExt = new SelectPopupList<ViewModels.Map>(
                            text: AGResources.StringMaps.ToUpper(), colorBackground: Color.FromHex("#3e79b2"),
                            listItems: _account.maps, memberName: "name", textCancel: AGResources.StringCancel.ToUpper(),
                            dataTemplate: new DataTemplate(typeof(OrganizationCell)))
                    {
                        ImageButtonClose = "buttonLogin.png",
                        TextColorClose = (Color)Xamarin.Forms.Application.Current.Resources["TextColorButton"]
                    };
                    // A choice is saved to settings and loaded through the script helper without
                    // rebuilding the url; the saved value is what SetCurrentUrl restores later.
                    selectPopupListMapExt.resultItemSelect = (map) =>
                    {
                        currentMap = map.mapData;
                        SettingsClass.SaveCurrentMap(currentMap);
                        mapScriptToWeb.loadCurrentMap(currentMap);
                        tbiChangeMap.Text = map.name;
                        App.LoggingService.Info($"MapPage change map value: \"{ currentMap.value }\"");
                    };
                    selectPopupListMapExt.ClosePopup += (_sender, _e) =>
                    {
                        selectPopupListMapExt = null;
                        //Logging
                        NavigationLogging("SelectPopupListMapExt", ChangeUiActionType.ButtonPopupedRemoved);
                    };
                    // The continuation runs on the UI context, so clearing the field and logging
                    // happen on the UI thread; a faulted push frees the button for another try.
                    Navigation.PushPopupAsync(selectPopupListMapExt, true).ContinueWith((resPush) =>
                    {
                        var exc = resPush?.Exception;
                        if (exc != null)
                        {
                            selectPopupListMapExt = null;
                            App.LoggingService.Error(exc.Message);
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            catch (Exception ex)
            {
                selectPopupListMapExt = null;
                App.LoggingService.Error($"MapPage TbiChangeMap: {ex.Message}");
            }
        }
        #endregion

        /// <summary>
        /// Добавить к url выбор карты из настроек
        /// </summary>
        private string UrlWithMap(string url)
        {
            // Builds a bit mask: 1 contour points, 2 tracks, 4 stops (only without stages), 8
            // labels, 16 images, 32 car focus. All the point-related bits stay 0 when point
            // display is off.
            bool showPoints = SettingsClass.GetShowPoints();

            //Заключается в том что если аккаунт является контурным и в настройках разрешен показ точек контура  - (contour)
            //SettingsClass.GetShowPointsContour() || !_account.IsContour То это true
            //либо это не контурный аккаунт (contour)
            int iFCont = (SettingsClass.GetShowPointsContour() || !_account.IsContour) && showPoints ? 1 : 0;

            //показывать ли треки
            int iFTracks = SettingsClass.GetShowTracks() ? 2 : 0;

            //показывать ли подписи
            int iFLabels = SettingsClass.GetShowPointsLabels() && showPoints ? 8 : 0;

            //показывать ли картинки
            int iFImage = SettingsClass.GetShowPointsImages() && showPoints ? 16 : 0;
            
            //показывать автомобиль в центре карты
            int ifCarFocus = SettingsClass.GetCarFocusMode() ? 32 : 0;

            // Example: contour bit 0, tracks 2, labels 8, images 0, car focus 32 gives flags 42.
            int iFSettings = iFCont | iFTracks | iFLabels | iFImage | ifCarFocus;

            //Текущая карта
            string mapValue;
            // When no map is chosen, the first map in the account is used and shown on the button,
            // but currentMap stays null; "osm" is used only when the list is null or empty.
            if (currentMap != null)
                mapValue = currentMap.value;
            else
            {
                // Первая крта если вообще нет текущей
                mapValue = "osm";
                List<ViewModels.Map> maps = _account.maps;
                if (maps != null && maps.Count > 0)
                {
                    mapValue = maps[0].mapData.value;
                    tbiChangeMap.Text = maps[0].name;
                }
            }
            App.LoggingService.Info($"MapPage open map value: \"{ mapValue }\"");

            // Stage-showing accounts send stop information as a list of stage names; other
            // accounts send it as bit 4 in flags instead.
            if (_account.IsShowStages)
            {
                //Имена этапов (Стоянка технического обслуживания)
                string stages = string.Empty;
                // When stops are off, stages stays empty; otherwise the names are comma-joined,
                // e.g. {"A","B"} becomes "A,B".
                if(SettingsClass.GetShowStops())
                    for (int i = 0; i < allNameStages.Length; i++)
                    {
                        if (i > 0)
                            stages += "," + allNameStages[i];
                        else
                            stages += allNameStages[i];
                    }

                // Example result: url + "&map=osm&flags=42&stages=A,B"; the :d format writes flags
                // as a plain decimal integer.
                return $"{url}&map={mapValue}&flags={iFSettings:d}&stages={stages}";
            }
            else
            {
                // With stops on and the earlier example mask of 42, flags becomes 46.
                int iFStop = SettingsClass.GetShowStops() ? 4 : 0; //показывать ли остановки
                iFSettings |= iFStop;
                return $"{url}&map={mapValue}&flags={iFSettings:d}";
            }
        }

        MapPage IMapPage.GetPage()
        {
            return this;
        }

        /// <summary>
        /// Создать панель настроек в правом верхнем углу карты
        /// </summary>
        private void CreatePanel()
        {
            // The check keeps the panel from being added to the layout twice.
            if (_panel == null)
            {
                //Панель, появляющаяся с правой стороны, из которой можно управлять картой и отображением различных свойств карты
                _panel = new MapMenuSettingsView(_layout);

                _panel.VerticalOptions = LayoutOptions.FillAndExpand;
                _panel.HorizontalOptions = LayoutOptions.EndAndExpand;
                // The X constraint puts the panel just past the right edge when hidden and slides
                // it left by two thirds of the parent width when shown; with width 900, x is 900
                // hidden and 300 shown.
                double paramMapSettingsWith(RelativeLayout p)
                {
                    double res = p.Width * 2 / 3;
                    return _layout.Width - (_panel.PanelShowing ? res : 0);
                }
                // The width constraint also sets WidthRequest as a side effect, so the panel's
                // requested width follows the layout (600 for width 900); Y is 0 and the height
                // fills the parent.
                _layout.Children.Add(_panel, Constraint.RelativeToParent(paramMapSettingsWith), Constraint.RelativeToParent((p) => 0), Constraint.RelativeToParent((p) => { double res = p.Width * 2 / 3; _panel.WidthRequest = res; return res; }), Constraint.RelativeToParent((p) => p.Height));
            }
        }

        private void ChangeOrientation(DeviceOrientations deviceOrientations)
        {
            if (lTitlePage != null && lCommentPage != null)
            { 
                // Only Landscape uses the landscape sizes; any other orientation value gets the
                // portrait sizes.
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
        }

        /// <summary>
        /// Back first closes an open settings panel and consumes the press; only a closed panel
        /// lets normal back navigation run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //Close the custom menu panel
            if (_panel.PanelShowing)
            {
                _panel.AnimatePanel(false);
                return true;
            }
            else
                return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Clears the web view address and stops it before the child pages are cleared.
        /// </summary>
        public override void Dispose()
        {
            mapView.Uri = null;
            mapView.Stop();
            ClearChildPage();
        }

        private void MapView_CarFocusChangeState(object sender, CarFocusChangeStateEventArgs e)
        {
            // Forwards the map's car-focus state to the panel so its control matches the map.
            _panel.CarFocusChangeState(e.State);
        }

        #region Определение местоположения


        private void RequestMyLocation()
        {
            // Captured on the UI thread before the async call, so the continuation can touch the
            // toolbar button safely.
            var ui = TaskScheduler.FromCurrentSynchronizationContext();

            // Disabled for the duration of the request; the continuation re-enables it whatever
            // the outcome.
            tbiMyLocation.IsEnabled = false;

            CrossGeolocator.Current.DesiredAccuracy = 1;
            // DesiredAccuracy is in metres for the Geolocator plugin; the request times out after
            // 1000 ms and cannot be cancelled.
            CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromMilliseconds(1000), CancellationToken.None).ContinueWith((antecedent) =>
            {
                tbiMyLocation.IsEnabled = true;
                // A fault, a null position or an error reading Result all lead to the same
                // "position not determined" toast.
                if (antecedent.IsFaulted)
                {
                    UserDialogs.Instance.Toast(AGResources.StringPositionNotDetermined);
                }
                else
                {
                    try
                    {
                        Position myPosition = antecedent.Result;

                        if (myPosition != null)
                        {
                            // The accuracy is passed along with the coordinates, so the map can
                            // draw it together with the position.
                            mapScriptToWeb.ShowMyLocation(myPosition.Latitude, myPosition.Longitude, myPosition.Accuracy);
                        }
                        else
                        {
                            UserDialogs.Instance.Toast(AGResources.StringPositionNotDetermined);
                        }
                    }
                    catch
                    {
                        UserDialogs.Instance.Toast(AGResources.StringPositionNotDetermined);
                    }
                }
            }, ui);
        }
        #endregion
    }
}
