/*
 * Every bindable property is registered through Create with a change callback that calls Update,
 * so the look is always rebuilt from the current property values plus the private checked flag.
 * SetChecked changes that flag, applies the checked or unchecked size and then calls Update too.
 * Update works on one grid built by the constructor, which holds the image, the label and at most
 * one external view. The constructor also wires a single tap recognizer and runs Update once. Taps
 * go to OnTapped, which runs callback and then plays the scale animation.
 */
using System;
using Xamarin.Forms;

namespace XamarinLibrary
{
    /// <summary>
    /// A button drawn from an image (ImageButton, or ImageButtonChecked while checked) with an
    /// optional text (TextButton) or a whole view (ExternalControl) over it. A tap runs callback
    /// and plays a short press animation; a disabled button ignores taps.
    /// </summary>
    public class AnimatedButton : ContentView
    {
        /// <summary>
        /// All twelve properties go through Create, so setting any of them, from code or a binding,
        /// re-runs Update. In the size properties, -1 means not set, because the code only acts on
        /// values of zero or more.
        /// </summary>
        public static readonly BindableProperty TextButtonProperty = Create(nameof(TextButton), typeof(string), null);
        public static readonly BindableProperty TextColorProperty = Create(nameof(TextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty ImageButtonProperty = Create(nameof(ImageButton), typeof(ImageSource), null);
        public static readonly BindableProperty ImageButtonCheckedProperty = Create(nameof(ImageButtonChecked), typeof(ImageSource), null);
        public static readonly BindableProperty ImageButtonWidthProperty = Create(nameof(ImageButtonWidth), typeof(double), -1d);
        public static readonly BindableProperty ImageButtonHeightProperty = Create(nameof(ImageButtonHeight), typeof(double), -1d);
        public static readonly BindableProperty IsVisibleImageButtonProperty = Create(nameof(IsVisibleImageButton), typeof(bool), true);
        public static readonly BindableProperty ExternalControlProperty = Create(nameof(ExternalControl), typeof(View), null);
        public static readonly BindableProperty WidthCheckedProperty = Create(nameof(WidthChecked), typeof(double), -1d);
        public static readonly BindableProperty HeightCheckedProperty = Create(nameof(HeightChecked), typeof(double), -1d);
        public static readonly BindableProperty WidthUnCheckedProperty = Create(nameof(WidthUnChecked), typeof(double), -1d);
        public static readonly BindableProperty HeightUnCheckedProperty = Create(nameof(HeightUnChecked), typeof(double), -1d);

        public string TextButton { get => (string)GetValue(TextButtonProperty); set => SetValue(TextButtonProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public ImageSource ImageButton { get => (ImageSource)GetValue(ImageButtonProperty); set => SetValue(ImageButtonProperty, value); }
        public ImageSource ImageButtonChecked { get => (ImageSource)GetValue(ImageButtonCheckedProperty); set => SetValue(ImageButtonCheckedProperty, value); }

        /// <summary>Size of the image; -1 (the default) stretches it over the button.</summary>
        public double ImageButtonWidth { get => (double)GetValue(ImageButtonWidthProperty); set => SetValue(ImageButtonWidthProperty, value); }
        public double ImageButtonHeight { get => (double)GetValue(ImageButtonHeightProperty); set => SetValue(ImageButtonHeightProperty, value); }
        public bool IsVisibleImageButton { get => (bool)GetValue(IsVisibleImageButtonProperty); set => SetValue(IsVisibleImageButtonProperty, value); }

        /// <summary>A view shown over the image in place of the text; it shares the button's BindingContext.</summary>
        public View ExternalControl { get => (View)GetValue(ExternalControlProperty); set => SetValue(ExternalControlProperty, value); }

        /// <summary>Button size while checked / unchecked (SetChecked); -1 leaves the size alone.</summary>
        public double WidthChecked { get => (double)GetValue(WidthCheckedProperty); set => SetValue(WidthCheckedProperty, value); }
        public double HeightChecked { get => (double)GetValue(HeightCheckedProperty); set => SetValue(HeightCheckedProperty, value); }
        public double WidthUnChecked { get => (double)GetValue(WidthUnCheckedProperty); set => SetValue(WidthUnCheckedProperty, value); }
        public double HeightUnChecked { get => (double)GetValue(HeightUnCheckedProperty); set => SetValue(HeightUnCheckedProperty, value); }

        /// <summary>Runs when the button is tapped.</summary>
        public Action callback;

        readonly Grid _grid;
        readonly Image _image;
        readonly Label _label;
        /// <summary>
        /// The external view now in the grid. Update compares it with ExternalControl to know when
        /// to swap children.
        /// </summary>
        View _externalControl;
        /// <summary>
        /// This is a plain field, not a bindable property. Only SetChecked changes it, and Update
        /// uses it to pick the image.
        /// </summary>
        bool _isChecked;

        public AnimatedButton()
        {
            _image = new Image();
            _label = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 16,
            };
            // The image is added first, so the label, and any external view added later, are drawn
            // over it in the same single cell.
            _grid = new Grid { RowSpacing = 0, ColumnSpacing = 0, Children = { _image, _label } };
            Content = _grid;

            var tap = new TapGestureRecognizer();
            tap.Tapped += OnTapped;
            GestureRecognizers.Add(tap);

            // Applies the defaults, such as IsVisibleImageButton true and the -1 sizes, because
            // default values do not raise the change callback.
            Update();
        }

        /// <summary>
        /// Shows the checked image and size (checked) or the normal ones.
        /// </summary>
        public void SetChecked(bool isChecked)
        {
            _isChecked = isChecked;
            // Example: SetChecked(true) with WidthChecked 80 and HeightChecked -1 sets
            // WidthRequest to 80 and keeps the current HeightRequest. An unchecked size of -1 does
            // not bring back the earlier size.
            var width = isChecked ? WidthChecked : WidthUnChecked;
            var height = isChecked ? HeightChecked : HeightUnChecked;
            if (width >= 0)
                WidthRequest = width;
            if (height >= 0)
                HeightRequest = height;
            Update();
        }

        async void OnTapped(object sender, EventArgs e)
        {
            // A disabled button runs neither callback nor the animation.
            if (!IsEnabled)
                return;
            // callback runs first and synchronously, so it does not wait for the 120 ms animation.
            // An exception it throws is not caught by the try below.
            callback?.Invoke();
            try
            {
                // Shrinks to 90% in 60 ms, then grows back to full size in 60 ms.
                await this.ScaleTo(0.9, 60, Easing.CubicOut);
                await this.ScaleTo(1, 60, Easing.CubicIn);
            }
            catch (Exception)
            {
                // The press animation is decoration only.
                Scale = 1;
            }
        }

        /// <summary>
        /// All properties are owned by AnimatedButton, so the callback's cast of bindable holds.
        /// </summary>
        static BindableProperty Create(string name, Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(AnimatedButton), defaultValue,
                propertyChanged: (bindable, oldValue, newValue) => ((AnimatedButton)bindable).Update());
        }

        void Update()
        {
            // Constructor not finished yet (property defaults).
            if (_grid == null)
                return;

            var hasText = !string.IsNullOrEmpty(TextButton);
            // Example: while checked with no ImageButtonChecked, ImageButton is shown. While
            // unchecked, ImageButton is always shown.
            _image.Source = _isChecked && ImageButtonChecked != null ? ImageButtonChecked : ImageButton;
            _image.IsVisible = IsVisibleImageButton;
            // An image under text is the button's background and is stretched; an icon keeps
            // its proportions.
            _image.Aspect = hasText ? Aspect.Fill : Aspect.AspectFit;
            _image.WidthRequest = ImageButtonWidth;
            _image.HeightRequest = ImageButtonHeight;
            // A set width such as 24 centres a 24-wide image, while -1 lets it fill the cell. The
            // height works the same way.
            _image.HorizontalOptions = ImageButtonWidth >= 0 ? LayoutOptions.Center : LayoutOptions.Fill;
            _image.VerticalOptions = ImageButtonHeight >= 0 ? LayoutOptions.Center : LayoutOptions.Fill;

            _label.Text = TextButton;
            _label.TextColor = TextColor;
            // With an external view the text is hidden, but it still counts for hasText, so the
            // image stays stretched.
            _label.IsVisible = hasText && ExternalControl == null;

            // Children change only when the property points at another view, so a repeated Update
            // never adds the same view twice. The old view is removed before the new one is added.
            if (_externalControl != ExternalControl)
            {
                if (_externalControl != null)
                    _grid.Children.Remove(_externalControl);
                _externalControl = ExternalControl;
                if (_externalControl != null)
                    _grid.Children.Add(_externalControl);
            }
        }
    }
}
