/*
 * Keeps the switch's ThumbColor in step with its state. Both colour properties and the Toggled
 * event lead to one method that picks the colour for the current IsToggled value.
 */
using Xamarin.Forms;

namespace XamarinCustomRenderers
{
    /// <summary>
    /// A switch whose thumb takes CheckedColor when on and UnCheckedColor when off.
    /// </summary>
    public class SwitchExtended : Switch
    {
        public static readonly BindableProperty CheckedColorProperty =
            BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(SwitchExtended), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((SwitchExtended)bindable).UpdateThumbColor());

        public Color CheckedColor
        {
            get => (Color)GetValue(CheckedColorProperty);
            set => SetValue(CheckedColorProperty, value);
        }

        public static readonly BindableProperty UnCheckedColorProperty =
            BindableProperty.Create(nameof(UnCheckedColor), typeof(Color), typeof(SwitchExtended), Color.Default,
                propertyChanged: (bindable, oldValue, newValue) => ((SwitchExtended)bindable).UpdateThumbColor());

        public Color UnCheckedColor
        {
            get => (Color)GetValue(UnCheckedColorProperty);
            set => SetValue(UnCheckedColorProperty, value);
        }

        /// <summary>
        /// Without this handler only a colour change would repaint the thumb, and flipping the
        /// switch would keep the old colour.
        /// </summary>
        public SwitchExtended()
        {
            Toggled += (sender, e) => UpdateThumbColor();
        }

        void UpdateThumbColor()
        {
            // Nothing runs this at construction, so ThumbColor stays unset until a colour property
            // changes or the switch toggles.
            ThumbColor = IsToggled ? CheckedColor : UnCheckedColor;
        }
    }
}
