using Xamarin.Forms;

namespace XamarinCustomRenderers
{
    /// <summary>
    /// A table view with its own separator colour and section title font.
    /// </summary>
    public class ColoredTableView : TableView
    {
        public static readonly BindableProperty SeparatorColorProperty =
            BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(ColoredTableView), Color.Default);

        public Color SeparatorColor
        {
            get => (Color)GetValue(SeparatorColorProperty);
            set => SetValue(SeparatorColorProperty, value);
        }

        public static readonly BindableProperty TableSectionFontFamilyProperty =
            BindableProperty.Create(nameof(TableSectionFontFamily), typeof(string), typeof(ColoredTableView), null);

        /// <summary>
        /// Font of the section titles (TableSection.Title).
        /// </summary>
        public string TableSectionFontFamily
        {
            get => (string)GetValue(TableSectionFontFamilyProperty);
            set => SetValue(TableSectionFontFamilyProperty, value);
        }
    }
}
