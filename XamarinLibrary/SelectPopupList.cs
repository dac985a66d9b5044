using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace XamarinLibrary
{
    /// <summary>
    /// A popup that lets the user pick one of listItems. A tap on an item closes the popup and
    /// passes the item to resultItemSelect; the cancel button, a tap beside the list or the back
    /// key close it without a choice. ClosePopup is raised once, whichever way it closes.
    /// </summary>
    public class SelectPopupList<T> : PopupPage
    {
        /// <summary>Gets the item the user picked.</summary>
        public Action<T> resultItemSelect;

        public event EventHandler ClosePopup;

        readonly AnimatedButton _buttonCancel;
        bool _closed;

        /// <summary>Background image of the cancel button.</summary>
        public ImageSource ImageButtonClose
        {
            get => _buttonCancel.ImageButton;
            set => _buttonCancel.ImageButton = value;
        }

        public Color TextColorClose
        {
            get => _buttonCancel.TextColor;
            set => _buttonCancel.TextColor = value;
        }

        /// <param name="text">Title over the list; none when empty.</param>
        /// <param name="colorBackground">Background of the title.</param>
        /// <param name="memberName">Property of T shown in a row when no dataTemplate is given.</param>
        /// <param name="textCancel">Text of the cancel button.</param>
        /// <param name="dataTemplate">Cell for an item; a text cell showing memberName by default.</param>
        public SelectPopupList(string text, Color colorBackground, IEnumerable<T> listItems, string memberName,
            string textCancel, DataTemplate dataTemplate = null)
        {
            var title = new Label
            {
                Text = text,
                IsVisible = !string.IsNullOrEmpty(text),
                BackgroundColor = colorBackground,
                TextColor = Color.White,
                FontSize = 20,
                Padding = new Thickness(10),
                HorizontalTextAlignment = TextAlignment.Center,
            };

            if (dataTemplate == null)
            {
                dataTemplate = new DataTemplate(typeof(TextCell));
                dataTemplate.SetValue(TextCell.TextColorProperty, Color.Black);
                dataTemplate.SetBinding(TextCell.TextProperty, string.IsNullOrEmpty(memberName) ? "." : memberName);
            }

            var listView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemsSource = listItems,
                ItemTemplate = dataTemplate,
                HasUnevenRows = true,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            listView.ItemTapped += (sender, e) =>
            {
                listView.SelectedItem = null;
                if (!_closed && e.Item is T item)
                {
                    Close();
                    resultItemSelect?.Invoke(item);
                }
            };

            _buttonCancel = new AnimatedButton
            {
                TextButton = textCancel,
                HeightRequest = 40,
                Margin = new Thickness(5),
                callback = Close,
            };

            Padding = new Thickness(20, 30);
            // Dims the page behind the popup.
            BackgroundColor = new Color(0, 0, 0, 0.4);
            Content = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { title, listView, _buttonCancel },
            };
        }

        protected override bool OnBackgroundClicked()
        {
            Close();
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            Close();
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Also closed by someone else popping it.
            RaiseClosePopup();
        }

        void Close()
        {
            if (_closed)
                return;
            RaiseClosePopup();
            PopupNavigation.Instance.RemovePageAsync(this);
        }

        void RaiseClosePopup()
        {
            if (_closed)
                return;
            _closed = true;
            ClosePopup?.Invoke(this, EventArgs.Empty);
        }
    }
}
