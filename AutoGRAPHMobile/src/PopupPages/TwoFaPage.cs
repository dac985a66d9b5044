/*
 * Modal popup that asks for a code: an optional title, a numeric auto-fill code entry and
 * Cancel/OK buttons on a dimmed backdrop. Callers subscribe to ClosedPage and may prefill the
 * entry with SetText. Cancel and the back button report Ok = false along with whatever text was
 * typed. OK with an empty entry shows an alert and leaves the popup open. Otherwise OK pops the
 * popup and reports Ok = true with the text. Tapping the backdrop does not close it.
 */
using AutoGRAPHMobile.CustomRenderers;
using AutoGRAPHMobile.Resources;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using XamarinLibrary;

namespace AutoGRAPHMobile.PopupPages
{
    class TwoFaPage : PopupPage, IDisposable
    {
        OTPAutoFillControl _entryCode;

        internal TwoFaPage(string title)
        {
            // The title label is hidden when the title is null or empty, so the entry moves to the
            // top.
            Label _lbl = new Label()
            {
                Text = title,
                FontSize = 22,
                IsVisible = !String.IsNullOrEmpty(title),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)Application.Current.Resources["TextColorMainMenu"],
                Margin = 5,
            };

            // Numeric keyboard for the code entry. Its text is what ClosedPage reports, whether
            // the user confirms or cancels.
            _entryCode = new OTPAutoFillControl()
            {
                FontSize = 30,
                HorizontalOptions = LayoutOptions.Fill,
                Keyboard = Keyboard.Numeric,
                TextColor = (Color)Application.Current.Resources["TextColorMainMenu"],
                BackgroundColor = Color.Transparent,
                Margin = 5,
            };

            AnimatedButton btnCancel = new AnimatedButton()
            {
                TextButton = AGResources.StringCancel.ToUpper(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                ImageButton = "buttonLogin.png",
                TextColor = (Color)Application.Current.Resources["TextColorButton"],
            };
            // Cancel reports the result first and then pops the popup.
            btnCancel.callback = () => {
                ClosedPage?.Invoke(new ResultTwoFaPage(false, _entryCode.Text));
                PopupNavigation.Instance.PopAsync(true);
            };
            AnimatedButton btnOk = new AnimatedButton()
            {
                TextButton = AGResources.StringOk.ToUpper(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                ImageButton = "buttonLogin.png",
                TextColor = (Color)Application.Current.Resources["TextColorButton"],
            };
            btnOk.callback = () => {
                // An empty code blocks confirmation. The alert is shown, and the popup stays open
                // with no event raised.
                if (String.IsNullOrEmpty(_entryCode.Text))
                {
                    ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringEnterCode);
                    return;
                }
                else
                {
                    // OK pops the popup first and then reports, the reverse of Cancel's order, so
                    // handlers run with the popup already closing.
                    PopupNavigation.Instance.PopAsync(true);
                    ClosedPage?.Invoke(new ResultTwoFaPage(true, _entryCode.Text));
                }
            };
            // Two equal star columns in one auto-height row give Cancel the left half and OK the
            // right half.
            Grid grid = new Grid()
            {
                BackgroundColor = Color.Transparent,
                Margin = 5,
                ColumnDefinitions = {
                                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                                    },
                RowDefinitions = {
                                     new RowDefinition {Height = new GridLength(0, GridUnitType.Auto)},
                                 }
            };
            grid.Children.Add(btnCancel, 0, 0);
            grid.Children.Add(btnOk, 1, 0);

            // Font names follow each platform's font reference format. Other platforms keep the
            // default font.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    _lbl.FontFamily = "Roboto Condensed";
                    _entryCode.FontFamily = "Roboto Condensed";
                    break;

                case Device.Android:
                    _lbl.FontFamily = "RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                    _entryCode.FontFamily = "RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                    break;

                case Device.UWP:
                    _lbl.FontFamily = "/Assets/Fonts/RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                    _entryCode.FontFamily = "/Assets/Fonts/RobotoCondensed-SK-Regular.ttf#Roboto Condensed";
                    break;

                default:
                    break;
            }

            Content = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(40, 30),
                BackgroundColor = (Color)Application.Current.Resources["MainMenuBackgroundColor"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Children = {
                                _lbl,
                                _entryCode,
                                grid,
                },
            };
            // Black at 40% alpha dims the page behind the popup.
            BackgroundColor = new Color(0, 0, 0, 0.4);
        }
        /// <summary>
        /// Raised from Cancel, OK and back. With no subscriber nothing is sent, because of the
        /// null-conditional invoke.
        /// </summary>
        internal event Action<ResultTwoFaPage> ClosedPage;

        /// <summary>
        /// Result passed to ClosedPage: Ok tells confirmation from cancellation, and Text is the
        /// entry's content at that moment.
        /// </summary>
        internal class ResultTwoFaPage
        {
            internal bool Ok;
            internal string Text;

            internal ResultTwoFaPage(bool ok, string text)
            {
                Ok = ok;
                Text = text;
            }
        }

        /// <summary>
        /// Sets the entry's text from code, for example to fill in a received code before the user
        /// confirms.
        /// </summary>
        internal void SetText(string text)
        {
            _entryCode.Text = text;
        }

        /// <summary>
        /// Focuses the code entry as soon as the popup appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _entryCode.Focus();
        }

        /// <summary>
        /// Returning false keeps the popup open when the dimmed backdrop is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        /// <summary>
        /// Back reports a cancelled result and then lets the base page handle the back press.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ClosedPage?.Invoke(new ResultTwoFaPage(false, _entryCode.Text));
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Same steps as the Cancel button callback: report Ok = false, then pop.
        /// </summary>
        private void OnCancelClicked()
        {
            ClosedPage?.Invoke(new ResultTwoFaPage(false, _entryCode.Text));
            PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Same steps as the OK button callback: alert on an empty entry, otherwise pop and report
        /// Ok = true.
        /// </summary>
        private void OnOKClicked()
        {
            if (String.IsNullOrEmpty(_entryCode.Text))
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringEnterCode);
                return;
            }
            else
            {
                PopupNavigation.Instance.PopAsync(true);
                ClosedPage?.Invoke(new ResultTwoFaPage(true, _entryCode.Text));
            }
        }

        /// <summary>
        /// Disposing pops the top popup with animation and raises no ClosedPage result.
        /// </summary>
        public void Dispose()
        {
            PopupNavigation.Instance.PopAsync(true);
        }
    }
}
