using Xamarin.Forms;

namespace XamarinLibrary
{
    /// <summary>
    /// A dimmed overlay with a spinner and a line of text; the spinner runs while the overlay is
    /// visible.
    /// </summary>
    public class AgActivityIndicator : ContentView
    {
        readonly ActivityIndicator _indicator;
        readonly Label _label;

        public AgActivityIndicator()
        {
            _indicator = new ActivityIndicator { Color = Color.White, IsRunning = IsVisible };
            _label = new Label { TextColor = Color.White, FontSize = 16, HorizontalTextAlignment = TextAlignment.Center };
            BackgroundColor = new Color(0, 0, 0, 0.4);
            Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children = { _indicator, _label },
            };
        }

        /// <summary>
        /// Sets the text under the spinner; may be called from any thread.
        /// </summary>
        public void SetActivityIndicator(string text)
        {
            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(() => _label.Text = text);
            else
                _label.Text = text;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsVisibleProperty.PropertyName && _indicator != null)
                _indicator.IsRunning = IsVisible;
        }
    }
}
