/*
 * A Xamarin.Forms list cell whose layout is defined in XAML and compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuActionCell : ViewCell
    {
        public MenuActionCell()
        {
            // Builds the XAML view; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
