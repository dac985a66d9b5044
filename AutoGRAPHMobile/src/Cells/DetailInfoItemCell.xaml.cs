/*
 * Code-behind for a Xamarin.Forms cell with build-time compiled XAML, whose layout comes entirely
 * from its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailInfoItemCell : ViewCell
    {
        public DetailInfoItemCell()
        {
            InitializeComponent();
        }
    }
}
