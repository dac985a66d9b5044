/*
 * Stores a color matrix as a two-way bindable property on a list cell and copies each non-null new
 * value into a color-space transformation that derived cells supply.
 */
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace AutoGRAPHMobile.Cells
{
    public class RGBAWMatrixImageBaseCell : ViewCell
    {
        public static readonly BindableProperty RGBAWMatrixProperty = BindableProperty.Create("RGBAWMatrix", typeof(float[][]), typeof(RGBAWMatrixImageBaseCell), null, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnRGBAWMatrixChanged), null, null, null);

        public float[][] RGBAWMatrix
        {
            get { return (float[][])GetValue(RGBAWMatrixProperty); }
            set { SetValue(RGBAWMatrixProperty, value); }
        }

        static void OnRGBAWMatrixChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (bindable as RGBAWMatrixImageBaseCell);

            if (view != null)
            {
                var colorSpaceTransformation = view.GetColorSpaceTransformation();

                // A null matrix leaves the transformation's previous matrix in place instead of
                // clearing it.
                if (colorSpaceTransformation != null && newValue != null)
                {
                    colorSpaceTransformation.RGBAWMatrix = (float[][])newValue;
                }
            }
        }

        /// <summary>
        /// Derived cells override this to expose their transformation; the base returns null, so
        /// matrix changes are stored but applied nowhere.
        /// </summary>
        internal virtual ColorSpaceTransformation GetColorSpaceTransformation()
        {
            return null;
        }
    }
}
