/*
 * Code-behind for a header list cell whose whole view comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LastInfoHeaderCell : ViewCell
    {
		public LastInfoHeaderCell()
		{
			InitializeComponent();
		}
	}
}
