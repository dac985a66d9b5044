/*
 * Gives the date picker and the time picker the same four bindable border settings. Each is built
 * through one generic helper, so the owner type and value type passed to BindableProperty.Create
 * come from type arguments. Each property is a plain wrapper over GetValue and SetValue, so
 * bindings, styles and XAML setters all read and write the same stored value.
 */
using Xamarin.Forms;

namespace XamarinCustomRenderers
{
    /// <summary>
    /// Border drawn around the round border pickers; AutoSize lets the picker take the width of
    /// its text instead of WidthRequest.
    /// </summary>
    internal static class RoundBorder
    {
        /// <summary>
        /// Because defaultValue is typed TValue, the default always matches the declared return
        /// type. For example, Create&lt;X, double&gt;(..., 0) compiles with 0 widened to 0.0, while
        /// passing a boxed int to BindableProperty.Create would not match typeof(double).
        /// </summary>
        internal static BindableProperty Create<TOwner, TValue>(string name, TValue defaultValue)
        {
            return BindableProperty.Create(name, typeof(TValue), typeof(TOwner), defaultValue);
        }
    }

    public class RoundBorderDatePicker : DatePicker
    {
        /// <summary>
        /// The name given is nameof of the wrapper property, which keeps binding by name working if
        /// the property is renamed.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = RoundBorder.Create<RoundBorderDatePicker, Color>(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = RoundBorder.Create<RoundBorderDatePicker, double>(nameof(BorderWidth), 0d);
        public static readonly BindableProperty BorderRadiusProperty = RoundBorder.Create<RoundBorderDatePicker, double>(nameof(BorderRadius), 0d);
        /// <summary>
        /// AutoSize starts true. The other settings start as no colour, zero width and zero radius.
        /// </summary>
        public static readonly BindableProperty AutoSizeProperty = RoundBorder.Create<RoundBorderDatePicker, bool>(nameof(AutoSize), true);

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public double BorderRadius { get => (double)GetValue(BorderRadiusProperty); set => SetValue(BorderRadiusProperty, value); }
        public bool AutoSize { get => (bool)GetValue(AutoSizeProperty); set => SetValue(AutoSizeProperty, value); }
    }

    public class RoundBorderTimePicker : TimePicker
    {
        /// <summary>
        /// The time picker registers its own fields with itself as owner instead of reusing the
        /// date picker's, so each class carries its own copy of every setting.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = RoundBorder.Create<RoundBorderTimePicker, Color>(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = RoundBorder.Create<RoundBorderTimePicker, double>(nameof(BorderWidth), 0d);
        public static readonly BindableProperty BorderRadiusProperty = RoundBorder.Create<RoundBorderTimePicker, double>(nameof(BorderRadius), 0d);
        public static readonly BindableProperty AutoSizeProperty = RoundBorder.Create<RoundBorderTimePicker, bool>(nameof(AutoSize), true);

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public double BorderRadius { get => (double)GetValue(BorderRadiusProperty); set => SetValue(BorderRadiusProperty, value); }
        public bool AutoSize { get => (bool)GetValue(AutoSizeProperty); set => SetValue(AutoSizeProperty, value); }
    }
}
