/*
 * Shows a modal popup for one stage result item: a header with an icon and index number, a list of
 * its detail rows, and Cancel and Map buttons, all built in the constructor. Every way of leaving
 * the popup (Cancel, Map, background tap, back button) first raises ClosePopup through
 * ClosingSelectPopupList. The Map button also calls the handler stored by Init, but only after the
 * pop animation has finished. That handler therefore runs only if Init was called before the user
 * taps Map.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using AutoGRAPHMobile.ViewModels;
using AutoGRAPHMobile.Resources;
using XamarinLibrary;
using Xamarin.Forms;
using AutoGRAPHMobile.Classes.DataTemplateSelectors;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FFImageLoading;

namespace AutoGRAPHMobile.PopupPages
{
    public class DetailInfoPage : PopupPage
    {
        public event EventHandler ClosePopup;
        /// <summary>
        /// Null until Init is called; while it is null, the Map button only closes the popup.
        /// </summary>
        private OnClickToMapStages onClickToMap;

        public DetailInfoPage(StageResultItem stageResultItem) : base()
        {
            AnimatedButton btnCanceled = new AnimatedButton()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                TextButton = AGResources.StringCancel.ToUpper(),
                ImageButton = "buttonLogin.png",
                TextColor = (Color)Application.Current.Resources["TextColorButton"]
            };

            AnimatedButton btnMap = new AnimatedButton()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                TextButton = AGResources.StringMap.ToUpper(),
                ImageButton = "buttonLogin.png",
                TextColor = (Color)Application.Current.Resources["TextColorButton"]

            };

            // Raises ClosePopup before starting the pop; the PopAsync task is not awaited, so
            // listeners run while the popup is still on screen.
            btnCanceled.callback = () =>
            {
                ClosingSelectPopupList();
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            };

            btnMap.callback = () =>
            {
                ClosingSelectPopupList();
                // Captured when the button fires, so the continuation below runs through the
                // synchronization context that handled the tap.
                TaskScheduler taskScheduler = TaskScheduler
                            .FromCurrentSynchronizationContext();
                // The handler runs only after the animated pop task completes, on that scheduler,
                // and receives the same item the page was built from.
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true).ContinueWith((antecedent) =>
                {
                    if (onClickToMap != null)
                    {
                        onClickToMap(stageResultItem);
                    }
                },
                taskScheduler);
            };

            // Two star columns split the width equally between Cancel and Map, and the single Auto
            // row sizes to the buttons' 40-unit height.
            Grid gridTypeGUI = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                    },

                Padding = new Thickness(5)
            };

            gridTypeGUI.Children.Add(btnCanceled, 0, 0);
            gridTypeGUI.Children.Add(btnMap, 1, 0);

            CachedImage imageIconIndex;
            // Summary items get a fixed summary.png at 40x56; all others use the item's own icon
            // at 40x40, tinted below by its color matrix.
            if (stageResultItem.VisibleSummary)
            {
                imageIconIndex = new CachedImage()
                {
                    WidthRequest = 40,
                    HeightRequest = 56,
                    Source = "summary.png",
                    IsVisible = stageResultItem.VisibleSummary
                };
            }
            else
            {
                imageIconIndex = new CachedImage()
                {
                    WidthRequest = 40,
                    HeightRequest = 40,
                    Source = stageResultItem.imageDetailIcon,
                    IsVisible = stageResultItem.VisibleDetailIcon
                };
                imageIconIndex.Transformations.Add(new ColorSpaceTransformation(stageResultItem.RGBAWMatrix));
            }

            ListView listView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                ItemsSource = stageResultItem.listDetailInfoItem,
                ItemTemplate = new DetailInfoItemTemplateSelector(),
                HasUnevenRows = true,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(3, 0, 3, 0)
            };
            // Clearing the selection after each tap leaves no row highlighted.
            listView.ItemTapped += (senderLW, eLW) =>
            {
                listView.SelectedItem = null;
            };

            Label labelIndex = new Label { Text = stageResultItem.IndexDisplay.ToString(), FontSize = 22, IsVisible = stageResultItem.VisibleIndex, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center };

            // Each platform needs its own form of font reference; on any other platform the label
            // keeps the default font.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    labelIndex.FontFamily = "Roboto Condensed";
                    break;

                case Device.Android:
                    labelIndex.FontFamily = "RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                    break;

                case Device.UWP:
                    labelIndex.FontFamily = "/Assets/Fonts/RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                    break;
            }

            Padding = new Thickness(20, 30, 20, 30);
            Content = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding =new Thickness(5),
                        Children =
                        {
                           imageIconIndex,
                           labelIndex
                        }
                    },
                    listView,
                    gridTypeGUI
                }
            };
            // Black at 0.4 alpha dims the page behind the white card.
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }

        /// <summary>
        /// Raises ClosePopup first, then leaves the closing behaviour to the base class.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            ClosingSelectPopupList();
            return base.OnBackgroundClicked();
        }

        /// <summary>
        /// Same order as a background tap: listeners are told before the base back-button handling
        /// runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ClosingSelectPopupList();
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Stores the Map handler; a later call replaces the earlier one.
        /// </summary>
        internal void Init(OnClickToMapStages onClickToMap)
        {
            this.onClickToMap = onClickToMap;
        }

        /// <summary>
        /// Shared by all four close paths; does nothing when no listener is attached.
        /// </summary>
        private void ClosingSelectPopupList()
        { 
            ClosePopup?.Invoke(this, EventArgs.Empty);
        }
    }
}
