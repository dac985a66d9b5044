using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.Cells {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FuelItemCell : ViewCell {
		public FuelItemCell() {
			// Builds the cell's view tree from the XAML compiled at build time.
			InitializeComponent();
		}
	}
}
