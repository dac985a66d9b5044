/*
 * Code-behind for a list cell whose XAML layout is compiled and built in the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrganizationCell : ViewCell
    {
        public OrganizationCell()
		{
            InitializeComponent();
		}
	}
}
