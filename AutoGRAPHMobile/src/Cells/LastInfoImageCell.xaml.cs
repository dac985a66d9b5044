/*
 * Image list cell built from compiled XAML that hands its base class the image's color-space
 * transformation.
 */
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.Cells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LastInfoImageCell : RGBAWMatrixImageBaseCell
    {
		public LastInfoImageCell()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Only the first transformation is checked, and the as cast yields null if it is another
		/// type.
		/// </summary>
		internal override ColorSpaceTransformation GetColorSpaceTransformation() => imageLastInfo.Transformations[0] as ColorSpaceTransformation;
	}
}
