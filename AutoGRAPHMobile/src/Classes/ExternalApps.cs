/*
 * Shows a popup menu of external apps and, once the user picks one, opens it for a destination
 * given as nullable latitude and longitude. Call builds the menu list on first use, picking the
 * entries by the market type reported by the platform service, and keeps that list in a static
 * field. It then shows the popup and logs when it opens and closes. Entries for map apps receive
 * only the destination. Entries for navigators and taxi services first go through
 * RequestMyLocation, which gets the device position and then passes the current coordinates and
 * the destination coordinates to the platform launcher.
 */
#region

using AutoGRAPHMobile.Cells;
using AutoGRAPHMobile.Dependency;
using AutoGRAPHMobile.Resources;
using Xamarin.Forms;
using System;
using Acr.UserDialogs;
using Plugin.Geolocator;
using System.Threading.Tasks;
using static AutoGRAPHMobile.App;
using Plugin.Geolocator.Abstractions;
using XamarinLibrary;
using XamarinLibrary.Dependency;
using Rg.Plugins.Popup.Extensions;
using XamarinLibrary.Logs;

#endregion

namespace AutoGRAPHMobile.Classes
{
    /// <summary>
    /// Методы статически вызывают внешние приложения.
    /// </summary>
    internal class ExternalApps
    {
        /// <summary>
        /// Menu entries shared by every call. The list is filled on the first Call and reused
        /// afterwards, so the market type is read only once and later changes to it have no effect
        /// on the menu.
        /// </summary>
        private static ActionMenuItem[] arrayActionMenuItem;

        internal static void Call(NavigableElement navigableElement, IManagerLocation managerLocation, double? Lat, double? Lng)
        {
            try
            {
                // Each case assigns a new array. The order of the entries in it is the order in
                // which they appear in the popup.
                if (arrayActionMenuItem == null)
                    switch (DependencyService.Get<IBasePlatformAgm>().MarketType)
                    {
                        // App store build: eight entries, and the only list that includes
                        // TypeActionMenuItem.AppleMaps.
                        case MarketType.APP_STORE:
                            arrayActionMenuItem = new[]
                            {
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.AppleMaps,
                                        name = AGResources.StringToAppleMaps,
                                        image = "AppleMaps.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.GoogleMaps,
                                        name = AGResources.StringToGoogleMaps,
                                        image = "GoogleMaps.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.YandexNav,
                                        name = AGResources.StringSendToYandexNavigator,
                                        image = "YandexNavigator.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.YandexMaps,
                                        name = AGResources.StringSendToYandexMaps,
                                        image = "YandexMaps.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.YandexGo,
                                        name = AGResources.StringSendToYandexGo,
                                        image = "YandexGo.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.TwoGisNav,
                                        name = AGResources.StringSendTo2GisNavigator,
                                        image = "TwoGisNavigator.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.UberRussiaTaxi,
                                        name = AGResources.StringSendToUber,
                                        image = "UberRu.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.CityMobilTaxi,
                                        name = AGResources.StringSendToCityMobil,
                                        image = "CitymobilTaxi.png"
                                    }
                            };
                            break;
                        // HUAWEI_APP_GALLERY build: six entries, with neither AppleMaps nor
                        // GoogleMaps.
                        case MarketType.HUAWEI_APP_GALLERY:
                            arrayActionMenuItem = new[]
                            {
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.YandexNav,
                                        name = AGResources.StringSendToYandexNavigator,
                                        image = "YandexNavigator.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.YandexMaps,
                                        name = AGResources.StringSendToYandexMaps,
                                        image = "YandexMaps.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.YandexGo,
                                        name = AGResources.StringSendToYandexGo,
                                        image = "YandexGo.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.TwoGisNav,
                                        name = AGResources.StringSendTo2GisNavigator,
                                        image = "TwoGisNavigator.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.UberRussiaTaxi,
                                        name = AGResources.StringSendToUber,
                                        image = "UberRu.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.CityMobilTaxi,
                                        name = AGResources.StringSendToCityMobil,
                                        image = "CitymobilTaxi.png"
                                    }
                            };
                            break;
                        // Any other market type: seven entries, with GoogleMaps first and no
                        // AppleMaps.
                        default:
                            arrayActionMenuItem = new[]
                            {
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.GoogleMaps,
                                        name = AGResources.StringToGoogleMaps,
                                        image = "GoogleMaps.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.YandexNav,
                                        name = AGResources.StringSendToYandexNavigator,
                                        image = "YandexNavigator.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.YandexMaps,
                                        name = AGResources.StringSendToYandexMaps,
                                        image = "YandexMaps.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.YandexGo,
                                        name = AGResources.StringSendToYandexGo,
                                        image = "YandexGo.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.TwoGisNav,
                                        name = AGResources.StringSendTo2GisNavigator,
                                        image = "TwoGisNavigator.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.UberRussiaTaxi,
                                        name = AGResources.StringSendToUber,
                                        image = "UberRu.png"
                                    },
                                new ActionMenuItem
                                    {
                                        typeActionMenuItem = TypeActionMenuItem.CityMobilTaxi,
                                        name = AGResources.StringSendToCityMobil,
                                        image = "CitymobilTaxi.png"
                                    }
                            };
                            break;
                    }

                // Logged with Create here and with Destoy when ClosePopup fires, so the two log
                // lines mark the start and end of the popup's lifetime.
                LogUtility.NavigationLogging("SelectExtAppPopupList", navigableElement, ChangeUiActionType.Create);
                // Items are shown by their "name" property through MenuActionCell. The title and
                // cancel captions are resource strings converted to upper case.
                SelectPopupList<ActionMenuItem> selectPopupList = new SelectPopupList<ActionMenuItem>(AGResources.StringActions.ToUpper(),
                    Color.FromHex("#3e79b2"),
                    arrayActionMenuItem,
                    "name",
                    AGResources.StringCancel.ToUpper(),
                    new DataTemplate(typeof(MenuActionCell)));
                // The close button's look comes from an image and from the app-wide
                // TextColorButton resource. If that key is missing, the indexer throws and the
                // catch at the end of Call shows the message.
                selectPopupList.ImageButtonClose = "buttonLogin.png";
                selectPopupList.TextColorClose = (Color)Xamarin.Forms.Application.Current.Resources["TextColorButton"];

                // Runs when the user picks an entry. Lat and Lng are captured from Call's
                // arguments, so the coordinates are checked only now, after the menu has already
                // been shown.
                selectPopupList.resultItemSelect = (ActionMenuItem actionMenuItem) =>
                {
                    // Both values are required. If either is null, no app is started and an error
                    // alert is shown instead.
                    if (Lat != null && Lng != null)
                    {
                        // The launcher service is resolved on each selection, not once per Call.
                        ICallingExternalApp callingExternalApp = DependencyService.Get<ICallingExternalApp>();
                        switch (actionMenuItem.typeActionMenuItem)
                        {
                            // AppleMaps, GoogleMaps and YandexMaps get only the destination. The
                            // other five entries go through RequestMyLocation so that their
                            // launcher also receives the device's current coordinates.
                            case TypeActionMenuItem.AppleMaps:
                                callingExternalApp.CallAppleMaps((double)Lat, (double)Lng);
                                break;
                            case TypeActionMenuItem.GoogleMaps:
                                callingExternalApp.CallGoogleMaps((double)Lat, (double)Lng);
                                break;
                            case TypeActionMenuItem.YandexNav:
                                RequestMyLocation(managerLocation, Lat, Lng, callingExternalApp.CallYandexNavi);
                                break;
                            case TypeActionMenuItem.YandexMaps:
                                callingExternalApp.CallYandexMaps((double)Lat, (double)Lng);
                                break;
                            case TypeActionMenuItem.TwoGisNav:
                                RequestMyLocation(managerLocation, Lat, Lng, callingExternalApp.Call2GisNavi);
                                break;
                            case TypeActionMenuItem.YandexGo:
                                RequestMyLocation(managerLocation, Lat, Lng, callingExternalApp.CallYandexTaxi);
                                break;
                            case TypeActionMenuItem.UberRussiaTaxi:
                                RequestMyLocation(managerLocation, Lat, Lng, callingExternalApp.CallUberRussiaTaxi);
                                break;
                            case TypeActionMenuItem.CityMobilTaxi:
                                RequestMyLocation(managerLocation, Lat, Lng, callingExternalApp.CallCitymobil);
                                break;
                        }
                    }
                    else
                    {
                        ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringVehicleHasNoCoordinates, AGResources.StringError);
                    }
                };

                selectPopupList.ClosePopup += (_sender, _e) =>
                {
                    LogUtility.NavigationLogging("SelectExtAppPopupList", navigableElement, ChangeUiActionType.Destoy);
                };

                // The push runs asynchronously, so its failures never reach the catch below. The
                // continuation is scheduled on the calling thread's context and logs the exception
                // message; after a successful push, Exception is null and nothing is logged.
                navigableElement.Navigation
                    .PushPopupAsync(selectPopupList, true)
                    .ContinueWith((resPush) =>
                    {
                        AggregateException aggregateException = resPush?.Exception;
                        if (aggregateException != null)
                        {
                            LoggingService.Error(aggregateException.Message);
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception e)
            {
                // Catches only synchronous failures while the menu and popup are built and pushed,
                // such as a missing TextColorButton resource, and shows the message in an alert.
                ManagerUserDialogs.UserDialogsInstanceAlert(e.Message, AGResources.StringError);
            }
        }

        /// <summary>
        /// Starts the launcher once the device position is known. The launcher receives the current
        /// latitude and longitude first, then the destination latitude and longitude, and its bool
        /// result is ignored. lat and lng are cast to double, so callers must already have checked
        /// that they are not null, as Call's selection handler does.
        /// </summary>
        private static void RequestMyLocation(IManagerLocation managerLocation, double? lat, double? lng, Func<double, double, double, double, bool> callApp)
        {
            // CheckLocationManager is given the position lookup as a callback. When it returns
            // false, the lookup runs at once below; when it returns true, starting the lookup is
            // left to that callback.
            if (!managerLocation.CheckLocationManager(() =>
            {
                RequestMyLocation((double latitude, double longitude) =>
                {
                    callApp.Invoke(latitude, longitude, (double)lat, (double)lng);
                });
            }))
            {
                RequestMyLocation((double latitude, double longitude) =>
                {
                    callApp.Invoke(latitude, longitude, (double)lat, (double)lng);
                });
            }
        }

        /// <summary>
        /// Reads the device position once and passes its latitude and longitude to callApp. Every
        /// failure path ends in the StringPositionNotDetermined toast instead of throwing.
        /// </summary>
        private static void RequestMyLocation(Action<double, double> callApp)
        {
            // The scheduler is captured before the request starts so that the continuation, which
            // shows toasts or starts another app, runs on the calling context.
            // FromCurrentSynchronizationContext throws if the calling thread has no
            // synchronization context.
            var taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            // Set on the shared geolocator instance, so this value also applies to any other code
            // that uses CrossGeolocator.Current.
            CrossGeolocator.Current.DesiredAccuracy = 1;

            // The request is given a timeout of 1000 ms, that is, one second.
            CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromMilliseconds(1000)).ContinueWith(antecedent =>
            {
                // A faulted request ends here without calling callApp.
                if (antecedent.IsFaulted)
                {
                    UserDialogs.Instance.Toast(AGResources.StringPositionNotDetermined);
                    return;
                }

                try
                {
                    // Reading Result on a canceled task throws, and the catch below turns that
                    // into the same toast. A null position gets the same toast through the else
                    // branch.
                    Position position = antecedent.Result;
                    if (position != null)
                    {
                        callApp.Invoke(position.Latitude, position.Longitude);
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

            }, taskScheduler);
        }
    }
}
