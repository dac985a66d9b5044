/*
 * Supplies the base cell with the color space transformation that the XAML defines first on this
 * cell's image.
 */
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LastInfoCell : RGBAWMatrixImageBaseCell
    {
        public LastInfoCell() : base()
        {
            // This must run first, because it creates imageLastInfo, which
            // GetColorSpaceTransformation reads.
            InitializeComponent();
        }

        internal override ColorSpaceTransformation GetColorSpaceTransformation()
        {
            // The as cast yields null when the first transformation is of another type.
            return imageLastInfo.Transformations[0] as ColorSpaceTransformation;
        }
    }
}
