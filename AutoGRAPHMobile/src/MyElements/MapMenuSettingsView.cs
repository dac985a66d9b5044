/*
 * Builds a slide-in map settings panel: switches for geofences (with contour, label and image
 * sub-options), stops or stages, track, car focus and map caching, plus clear-cache and close
 * buttons, all in a scrollable grid. Init must run before the user can toggle anything, because
 * every toggle handler uses the MapScriptToWeb and Account it stores. Init loads saved values from
 * SettingsClass into the switches. Afterwards each user toggle is logged, saved back to
 * SettingsClass and forwarded to MapScriptToWeb. AnimatePanel slides the view between the right
 * edge of the parent layout and an off-screen position, and pan gestures on the scroll view let
 * the user drag the panel away.
 */
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.Resources;
using AutoGRAPHMobile.Server;
using AutoGRAPHMobile.ViewModels;
using System;
using XamarinCustomRenderers;
using XamarinLibrary;
using XamarinLibrary.Logs;

using Xamarin.Forms;

namespace AutoGRAPHMobile.MyElements
{
    public class MapMenuSettingsView : ContentView
    {
        /// <summary>
        /// Gates the pop-in effect. When true, grid children are scaled to 0 before the panel
        /// appears and are then scaled back in one at a time.
        /// </summary>
        bool IsEnabledAnimation = true;
        /// <summary>
        /// Read-only view of the show state for callers. Only AnimatePanel changes the backing
        /// field.
        /// </summary>
        internal bool PanelShowing { get => _PanelShowing; }
        /// <summary>
        /// Set before the slide animation is awaited, so a second show or hide call made while the
        /// animation runs does nothing.
        /// </summary>
        bool _PanelShowing = false;

        SwitchExtended swGeoFence;
        SwitchExtended swGeoFenceContour;
        SwitchExtended swGeoFenceText;
        SwitchExtended swGeoFenceImage;

        SwitchExtended swStopPoints;
        SwitchExtended swTrack;

        SwitchExtended swCarFocus;
        SwitchExtended swMapCache;

        Label settingsMapCache;
        Label settingsCarFocus;
        Label settingsGeoFencesContour;
        Label settingsGeoFencesLabels;
        Label settingsGeoFencesImages;
        Label settingsStops;

        /// <summary>
        /// Null until Init runs. The toggle handlers and the clear-cache confirmation dereference
        /// it.
        /// </summary>
        MapScriptToWeb mapScriptToWeb;
        Account account;

        /// <summary>
        /// Label text colors that mirror whether the matching switch is usable. Silver marks an
        /// option that is turned off or not available for the account.
        /// </summary>
        Color ColorSwDisable = Color.Silver;
        Color ColorSwEnable = (Color)Application.Current.Resources["TextColorMainMenu"];

        /// <summary>
        /// Stage names passed to ShowStages when the stops switch is turned on for an account with
        /// IsShowStages.
        /// </summary>
        string[] allNameStages;

        /// <summary>
        /// Parent layout. Its Width gives both the shown and the hidden X positions of the panel.
        /// </summary>
        RelativeLayout _layout;
        /// <summary>
        /// Kept as a field so AnimatePanel can scale its children in and out.
        /// </summary>
        Grid _gridAll;

        /// <summary>
        /// Builds only the visual tree and gesture handling. Switch states stay at their defaults
        /// until Init applies the saved settings.
        /// </summary>
        public MapMenuSettingsView(RelativeLayout layout)
        {
            // These resource keys must exist in the application resources, because each value is
            // cast straight to Color.
            Color SwitchCheckedColor = (Color)Application.Current.Resources["SwitchCheckedColor"];
            Color SwitchUnCheckedColor = (Color)Application.Current.Resources["SwitchUnCheckedColor"];
            Color ButtonTextColor = (Color)Application.Current.Resources["TextColorButton"];

            _layout = layout;
            this.BackgroundColor = (Color)Application.Current.Resources["MapMenuBackgroundColor"];

            {
                // Handlers attached here react to user toggles. Init temporarily detaches them
                // while it sets saved states.
                swGeoFence = new SwitchExtended
                {
                    CheckedColor = SwitchCheckedColor,
                    UnCheckedColor = SwitchUnCheckedColor,
                };
                swGeoFence.Toggled += SwGeoFence_Toggled;
                swGeoFence.HorizontalOptions = LayoutOptions.EndAndExpand;
            }

            {
                swStopPoints = new SwitchExtended
                {
                    CheckedColor = SwitchCheckedColor,
                    UnCheckedColor = SwitchUnCheckedColor,
                };
                swStopPoints.Toggled += SwStopPoints_Toggled;
                swStopPoints.HorizontalOptions = LayoutOptions.EndAndExpand;
            }

            {
                swTrack = new SwitchExtended
                {
                    CheckedColor = SwitchCheckedColor,
                    UnCheckedColor = SwitchUnCheckedColor,
                };
                swTrack.Toggled += SwTrack_Toggled;
                swTrack.HorizontalOptions = LayoutOptions.EndAndExpand;
            }

            {
                swGeoFenceContour = new SwitchExtended
                {
                    CheckedColor = SwitchCheckedColor,
                    UnCheckedColor = SwitchUnCheckedColor,
                };
                swGeoFenceContour.Toggled += SwGeoFenceContour_Toggled;
                swGeoFenceContour.HorizontalOptions = LayoutOptions.EndAndExpand;
            }

            {
                swGeoFenceText = new SwitchExtended
                {
                    CheckedColor = SwitchCheckedColor,
                    UnCheckedColor = SwitchUnCheckedColor,
                };
                swGeoFenceText.Toggled += SwGeoFenceText_Toggled;
                swGeoFenceText.HorizontalOptions = LayoutOptions.EndAndExpand;
            }

            {
                swGeoFenceImage = new SwitchExtended
                {
                    CheckedColor = SwitchCheckedColor,
                    UnCheckedColor = SwitchUnCheckedColor,
                };
                swGeoFenceImage.Toggled += SwGeoFenceImage_Toggled;
                swGeoFenceImage.HorizontalOptions = LayoutOptions.EndAndExpand;
            }

            {
                swCarFocus = new SwitchExtended
                {
                    CheckedColor = SwitchCheckedColor,
                    UnCheckedColor = SwitchUnCheckedColor,
                };
                swCarFocus.Toggled += SwCarFocus_Toggled;
                swCarFocus.HorizontalOptions = LayoutOptions.EndAndExpand;
            }

            {
                swMapCache = new SwitchExtended
                {
                    CheckedColor = SwitchCheckedColor,
                    UnCheckedColor = SwitchUnCheckedColor,
                };
                swMapCache.Toggled += SwMapCache_Toggled;
                swMapCache.HorizontalOptions = LayoutOptions.EndAndExpand;
            }

            // Both buttons share this height and background image.
            double HeightButton = 40;
            string image = "buttonLogin.png";

            AnimatedButton bCloseMapSettings = new AnimatedButton
            {
                HeightRequest = HeightButton,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextButton = AGResources.StringClose.ToUpper(),
                ImageButton = (ImageSource)image,
                TextColor = ButtonTextColor,
            };
            // Close only slides the panel out. Settings are already saved by each toggle handler.
            bCloseMapSettings.callback = () =>
            {
                LogUtility.NavigationLogging("bCloseMapSettings", this, ChangeUiActionType.Button);
                AnimatePanel(false);
            };

            AnimatedButton bClearMapCache = new AnimatedButton
            {
                HeightRequest = HeightButton,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextButton = AGResources.StringClearMapCache.ToUpper(),
                Padding = new Thickness(0, 2),
                ImageButton = (ImageSource)image,
                TextColor = ButtonTextColor,
            };
            // Clearing asks for confirmation first. Only a yes answer calls ClearMapCache, and its
            // completion callback shows the confirmation alert.
            bClearMapCache.callback = () =>
            {
                LogUtility.NavigationLogging("bClearMapCache", this, ChangeUiActionType.Button);

                ManagerUserDialogs.GetConfirmConfig(AGResources.StringDeleteMapCache, AGResources.StringYes, AGResources.StringNo, (bool IsClear) =>
                {
                    if (IsClear)
                    {
                        mapScriptToWeb.ClearMapCache(() =>
                        {
                            ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringCacheIsDeleted);
                        });
                    }
                });
            };

            // Bullet prefix that marks the geofence sub-options as items under the GEOFENCES
            // heading.
            const string MarkList = "• ";

            // The font family string format differs per platform. On any platform not listed,
            // fontName stays empty.
            string fontName = string.Empty;
#pragma warning disable IDE0010
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    fontName = "Roboto Condensed";
                    break;
                case Device.Android:
                    fontName = "RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                    break;
                case Device.UWP:
                    fontName = "/Assets/Fonts/RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                    break;
            }
#pragma warning restore IDE0010

            #region

            Label LabelCaption = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Text = AGResources.StringSettings.ToUpper(),
                TextColor = (Color)Application.Current.Resources["TextColor"],
                FontFamily = fontName,
            };
            Label LblGeoFences = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = AGResources.StringGeoFences.ToUpper(),
                TextColor = ColorSwEnable,
                FontFamily = fontName,
            };

            settingsGeoFencesContour = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = MarkList + AGResources.StringContour,
                TextColor = ColorSwEnable,
                FontFamily = fontName,
            };

            settingsGeoFencesLabels = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = MarkList + AGResources.StringGeoFencesLabels,
                TextColor = ColorSwEnable,
                FontFamily = fontName,
            };

            settingsGeoFencesImages = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = MarkList + AGResources.StringGeoFencesImages,
                TextColor = ColorSwEnable,
                FontFamily = fontName,
            };

            settingsStops = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = AGResources.StringStops.ToUpper(),
                TextColor = ColorSwEnable,
                FontFamily = fontName,
            };
            Label LblStopsTrack = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = AGResources.StringTrack.ToUpper(),
                TextColor = ColorSwEnable,
                FontFamily = fontName,
            };

            settingsCarFocus = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = AGResources.StringCarFocus.ToUpper(),
                TextColor = ColorSwEnable,
                FontFamily = fontName,
            };

            settingsMapCache = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Text = AGResources.StringMapCaching.ToUpper(),
                TextColor = ColorSwEnable,
                FontFamily = fontName,
            };

            #endregion

            Thickness padding = new Thickness(10, 2, 2, 2);
            Thickness margin = new Thickness(2);

            // Twelve rows: 0 caption, 1–4 geofence group, 5 track, 6 stops, 7 car focus, 8 map
            // cache, 9 clear-cache button. Row 10 is a star spacer that pushes the close button in
            // row 11 to the bottom.
            _gridAll = new Grid
            {
                Padding = 15,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star), },
                    new RowDefinition { Height = GridLength.Auto },
                },
            };

            _gridAll.Children.Add(LabelCaption, 0, 0);

            _gridAll.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = margin,
                Children = { LblGeoFences, swGeoFence },
            }, 0, 1);

            // The sub-option rows use the padding with a left inset of 10, which indents them
            // under the geofence switch.
            _gridAll.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = padding,
                Children = { settingsGeoFencesContour, swGeoFenceContour },
            }, 0, 2);

            _gridAll.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = padding,
                Children = { settingsGeoFencesLabels, swGeoFenceText },
            }, 0, 3);

            _gridAll.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = padding,
                Children = { settingsGeoFencesImages, swGeoFenceImage },
            }, 0, 4);

            // The stops row goes into row 6 and track into row 5, so track appears above stops
            // even though stops is added first.
            _gridAll.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = margin,
                Children = { settingsStops, swStopPoints },
            }, 0, 6);

            _gridAll.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = margin,
                Children = { LblStopsTrack, swTrack },
            }, 0, 5);

            _gridAll.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = margin,
                Children = { settingsCarFocus, swCarFocus },
            }, 0, 7);

            _gridAll.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = margin,
                Children = { settingsMapCache, swMapCache },
            }, 0, 8);

            _gridAll.Children.Add(bClearMapCache, 0, 9);
            _gridAll.Children.Add(bCloseMapSettings, 0, 11);

            // The MR.Gestures scroll view is used because it exposes the panning and panned
            // commands below.
            MR.Gestures.ScrollView scroll = new MR.Gestures.ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = _gridAll,
                BackgroundColor = Color.Transparent
            };

            // Runs while the finger moves. X is the shown position, and only a rightward drag of
            // more than 10 follows the finger; anything else snaps back. Example: layout width 400
            // and panel width 300 give X = 100. A drag of 50 moves the panel to 150, while a drag
            // of -20 returns it to 100.
            scroll.PanningCommand = new Command<MR.Gestures.PanEventArgs>((MR.Gestures.PanEventArgs panArgs) =>
            {
                if (_PanelShowing)
                {
                    // Y, Width and Height are taken from the current bounds, so only the
                    // horizontal position changes.
                    double X = _layout.Width - Width;
                    double XMoved = X + panArgs.TotalDistance.X;

                    if (XMoved > X)
                    {
                        if (panArgs.TotalDistance.X > 10)
                        {
                            Rectangle rectMove = new Rectangle(XMoved, Y, Width, Height);
                            this.LayoutTo(rectMove, 250, Easing.CubicOut);
                            return;
                        }
                    }

                    Rectangle rectHide = new Rectangle(X, Y, Width, Height);
                    this.LayoutTo(rectHide, 250, Easing.CubicIn);
                }
            });

            // Runs when the pan ends. The panel closes if it was dragged past a quarter of its
            // width; otherwise it snaps back. Example: X = 100 and width 300 give Xr2 = 175.
            // Releasing after a drag of 80 (180 > 175) hides the panel, while a drag of 60 (160)
            // snaps it back.
            scroll.PannedCommand = new Command<MR.Gestures.PanEventArgs>((MR.Gestures.PanEventArgs panArgs) =>
            {
                if (_PanelShowing)
                {
                    double X = _layout.Width - Width;
                    double Xr2 = X + Width * 0.25;

                    if (X + panArgs.TotalDistance.X > Xr2)
                    {
                        if (panArgs.TotalDistance.X > 10)
                        {
                            AnimatePanel(false);
                            return;
                        }
                    }

                    Rectangle rectHide = new Rectangle(X, Y, Width, Height);
                    this.LayoutTo(rectHide, 250, Easing.CubicIn);
                }
            });
            Content = scroll;
        }

        /// <summary>
        /// Must be called before the user can toggle anything. Each switch's handler is removed,
        /// the saved state is set and the handler is re-added. This keeps loading from logging,
        /// re-saving or pushing values to the map. Init itself sends nothing to MapScriptToWeb.
        /// </summary>
        internal void Init(MapScriptToWeb mapScriptToWeb, Account account, string[] allNameStages)
        {
            this.account = account;
            this.mapScriptToWeb = mapScriptToWeb;
            this.allNameStages = allNameStages;

            swGeoFence.Toggled -= SwGeoFence_Toggled;
            swGeoFence.IsToggled = SettingsClass.GetShowPoints();
            swGeoFence.Toggled += SwGeoFence_Toggled;

            swStopPoints.Toggled -= SwStopPoints_Toggled;
            swStopPoints.IsToggled = SettingsClass.GetShowStops();
            swStopPoints.Toggled += SwStopPoints_Toggled;

            swTrack.Toggled -= SwTrack_Toggled;
            swTrack.IsToggled = SettingsClass.GetShowTracks();
            swTrack.Toggled += SwTrack_Toggled;

            swMapCache.Toggled -= SwMapCache_Toggled;
            // Map caching is offered only for the commercial version. Otherwise the switch is
            // forced off and disabled, and the stored setting is left untouched.
            swMapCache.IsToggled = account.IsCommercialVersion ? SettingsClass.GetMapCache() : false;
            swMapCache.Toggled += SwMapCache_Toggled;
            swMapCache.IsEnabled = account.IsCommercialVersion;
            settingsMapCache.TextColor = account.IsCommercialVersion ? ColorSwEnable : ColorSwDisable;

            // Sub-options are enabled only while the master geofence switch is on. Contour
            // additionally requires account.IsContour, matching the rule in SwGeoFence_Toggled.
            swGeoFenceText.IsEnabled = swGeoFenceImage.IsEnabled = swGeoFence.IsToggled;
            swGeoFenceContour.IsEnabled = account.IsContour && swGeoFence.IsToggled;
            if (swGeoFence.IsToggled)
            {
                settingsGeoFencesImages.TextColor = ColorSwEnable;
                settingsGeoFencesLabels.TextColor = ColorSwEnable;
                settingsGeoFencesContour.TextColor = account.IsContour ? ColorSwEnable : ColorSwDisable;
            }
            else
            {
                settingsGeoFencesImages.TextColor = ColorSwDisable;
                settingsGeoFencesLabels.TextColor = ColorSwDisable;
                settingsGeoFencesContour.TextColor = ColorSwDisable;
            }

            swGeoFenceContour.Toggled -= SwGeoFenceContour_Toggled;
            // For accounts without contour support, the contour switch shows as on (and disabled)
            // whatever value is saved. This matches the showPoints argument used in
            // SwGeoFence_Toggled.
            swGeoFenceContour.IsToggled = SettingsClass.GetShowPointsContour() || !account.IsContour;
            swGeoFenceContour.Toggled += SwGeoFenceContour_Toggled;
            swGeoFenceText.Toggled -= SwGeoFenceText_Toggled;
            swGeoFenceText.IsToggled = SettingsClass.GetShowPointsLabels();
            swGeoFenceText.Toggled += SwGeoFenceText_Toggled;
            swGeoFenceImage.Toggled -= SwGeoFenceImage_Toggled;
            swGeoFenceImage.IsToggled = SettingsClass.GetShowPointsImages();
            swGeoFenceImage.Toggled += SwGeoFenceImage_Toggled;

            swCarFocus.Toggled -= SwCarFocus_Toggled;
            swCarFocus.IsToggled = SettingsClass.GetCarFocusMode();
            swCarFocus.Toggled += SwCarFocus_Toggled;
            swCarFocus.IsEnabled = account.IsCarFocus;
            settingsCarFocus.TextColor = account.IsCarFocus ? ColorSwEnable : ColorSwDisable;

            // The stops row is relabelled as stage icons for accounts that show stages.
            // SwStopPoints_Toggled branches on the same flag.
            settingsStops.Text = account.IsShowStages ? AGResources.StringStagesIcons.ToUpper() : AGResources.StringStops.ToUpper();
        }

        /// <summary>
        /// Syncs the car focus switch from outside the panel without firing its handler, so nothing
        /// is saved and switchFocusMode is not called. When the state already matches, nothing
        /// changes.
        /// </summary>
        internal void CarFocusChangeState(bool state)
        {
            if (swCarFocus.IsToggled != state)
            {
                swCarFocus.Toggled -= SwCarFocus_Toggled;
                swCarFocus.IsToggled = state;
                swCarFocus.Toggled += SwCarFocus_Toggled;
            }
        }

        /// <summary>
        /// async void, so callers cannot await the animation. Show: children are scaled to 0, the
        /// panel slides in 250 ms so its right edge meets the layout's right edge, then each child
        /// pops to 1.2 and back to 1 in turn. Hide: the panel slides to X = layout width, fully off
        /// the right edge, and the children are reset to scale 0 for the next show.
        /// </summary>
        internal async void AnimatePanel(bool IsShowPanel)
        {
            if (IsShowPanel)
            {
                // Showing an already visible panel, or hiding a hidden one, does nothing.
                if (!_PanelShowing)
                {
                    if (IsEnabledAnimation)
                    {
                        foreach (View item in _gridAll.Children)
                        {
                            item.Scale = 0;
                        }
                    }

                    _PanelShowing = true;
                    double X = _layout.Width - Width;
                    Rectangle rectShow = new Rectangle(X, Y, Width, Height);
                    await this.LayoutTo(rectShow, 250, Easing.CubicIn);

                    if (IsEnabledAnimation)
                    {
                        foreach (View item in _gridAll.Children)
                        {
                            await item.ScaleTo(1.2, 5, Easing.CubicIn);
                            await item.ScaleTo(1, 5, Easing.CubicOut);
                        }
                    }
                }
            }
            else if (_PanelShowing)
            {
                // The flag is cleared before the slide, so pan commands stop reacting as soon as
                // hiding starts.
                _PanelShowing = false;

                double X = _layout.Width;
                Rectangle rectHide = new Rectangle(X, Y, Width, Height);
                await this.LayoutTo(rectHide, 200, Easing.CubicOut);

                if (IsEnabledAnimation)
                {
                    foreach (View item in _gridAll.Children)
                    {
                        item.Scale = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Like every toggle handler below, this logs the change, saves it to SettingsClass and
        /// then applies it to the map.
        /// </summary>
        private void SwMapCache_Toggled(object sender, ToggledEventArgs e)
        {
            bool IsToggled = e.Value;

            LogUtility.NavigationLogging($"SwMapCache {IsToggled}", this, ChangeUiActionType.Switch);

            SettingsClass.SaveMapCache(IsToggled);
            mapScriptToWeb.SetMapCache(IsToggled);

        }

        /// <summary>
        /// Also reachable only through user input, because CarFocusChangeState and Init detach this
        /// handler while they set the switch.
        /// </summary>
        private void SwCarFocus_Toggled(object sender, ToggledEventArgs e)
        {
            bool IsToggled = e.Value;

            LogUtility.NavigationLogging($"SwCarFocus {IsToggled}", this, ChangeUiActionType.Switch);

            SettingsClass.SaveCarFocusMode(IsToggled);
            mapScriptToWeb.switchFocusMode(IsToggled);
        }

        /// <summary>
        /// Saves and applies geofence image visibility on its own. SwGeoFence_Toggled reapplies
        /// this switch's state when the master switch is turned on.
        /// </summary>
        private void SwGeoFenceImage_Toggled(object sender, ToggledEventArgs e)
        {
            bool IsToggled = e.Value;

            LogUtility.NavigationLogging($"SwGeoFenceImage {IsToggled}", this, ChangeUiActionType.Switch);

            SettingsClass.SaveShowPointsImages(IsToggled);
            mapScriptToWeb.showPointImages(IsToggled);
        }

        /// <summary>
        /// Saves and applies geofence label visibility. The saved value survives the master switch
        /// being turned off.
        /// </summary>
        private void SwGeoFenceText_Toggled(object sender, ToggledEventArgs e)
        {
            bool IsToggled = e.Value;

            LogUtility.NavigationLogging($"SwGeoFenceText {IsToggled}", this, ChangeUiActionType.Switch);

            SettingsClass.SaveShowPointsLabels(IsToggled);
            mapScriptToWeb.showPointLabels(IsToggled);
        }

        /// <summary>
        /// The contour setting drives showPoints, the same call SwGeoFence_Toggled uses for the
        /// geofence layer itself.
        /// </summary>
        private void SwGeoFenceContour_Toggled(object sender, ToggledEventArgs e)
        {
            bool IsToggled = e.Value;

            LogUtility.NavigationLogging($"SwGeoFenceContour {IsToggled}", this, ChangeUiActionType.Switch);

            SettingsClass.SaveShowPointsContour(IsToggled);
            mapScriptToWeb.showPoints(IsToggled);
        }

        /// <summary>
        /// Master geofence switch. It enables or disables the three sub-switches and recolors their
        /// labels. Turning it on reapplies each sub-switch's current state to the map, and contour
        /// counts as on when the account lacks contour support. Turning it off hides all three
        /// layers but leaves the sub-switch states and their saved values as they are, so switching
        /// it back on restores them. The master value is saved last.
        /// </summary>
        private void SwGeoFence_Toggled(object sender, ToggledEventArgs e)
        {
            bool IsToggled = e.Value;

            LogUtility.NavigationLogging($"SwGeoFence {IsToggled}", this, ChangeUiActionType.Switch);

            swGeoFenceText.IsEnabled = swGeoFenceImage.IsEnabled = IsToggled;
            swGeoFenceContour.IsEnabled = account.IsContour & IsToggled;
            if (IsToggled)
            {
                settingsGeoFencesImages.TextColor = ColorSwEnable;
                settingsGeoFencesLabels.TextColor = ColorSwEnable;
                settingsGeoFencesContour.TextColor = account.IsContour ? ColorSwEnable : ColorSwDisable;
                mapScriptToWeb.showPoints(swGeoFenceContour.IsToggled || !account.IsContour);
                mapScriptToWeb.showPointLabels(swGeoFenceText.IsToggled);
                mapScriptToWeb.showPointImages(swGeoFenceImage.IsToggled);
            }
            else
            {
                settingsGeoFencesImages.TextColor = ColorSwDisable;
                settingsGeoFencesLabels.TextColor = ColorSwDisable;
                settingsGeoFencesContour.TextColor = ColorSwDisable;
                mapScriptToWeb.showPoints(false);
                mapScriptToWeb.showPointLabels(false);
                mapScriptToWeb.showPointImages(false);
            }

            SettingsClass.SaveShowPoints(IsToggled);
        }

        /// <summary>
        /// For accounts that show stages, turning on passes the stored stage names to ShowStages
        /// and turning off passes null. Other accounts use showStops with the plain flag.
        /// </summary>
        private void SwStopPoints_Toggled(object sender, ToggledEventArgs e)
        {
            bool IsToggled = e.Value;

            LogUtility.NavigationLogging($"SwStopPoints {IsToggled}", this, ChangeUiActionType.Switch);

            SettingsClass.SaveShowStops(IsToggled);
            if (account.IsShowStages)
                mapScriptToWeb.ShowStages(IsToggled ? allNameStages : null);
            else
                mapScriptToWeb.showStops(IsToggled);
        }

        /// <summary>
        /// Saves the track visibility and shows or hides the track on the map.
        /// </summary>
        private void SwTrack_Toggled(object sender, ToggledEventArgs e)
        {
            bool IsToggled = e.Value;

            LogUtility.NavigationLogging($"SwTrack {IsToggled}", this, ChangeUiActionType.Switch);

            SettingsClass.SaveShowTracks(IsToggled);
            mapScriptToWeb.showTrack(IsToggled);
        }
    }
}
