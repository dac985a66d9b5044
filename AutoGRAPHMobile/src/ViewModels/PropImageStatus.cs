/*
 * Pairs a status image with its colour matrix. Both references are set once at construction and
 * exposed read-only.
 */
using Xamarin.Forms;

namespace AutoGRAPHMobile.ViewModels
{
    public class PropImageStatus
    {
        private ImageSource _image;
        private float[][] _matrix;
        public PropImageStatus(ImageSource image, float[][] matrix)
        {
            this._image = image;
            this._matrix = matrix;
        }

        public float[][] RGBAWMatrix { get { return this._matrix; } }

        public ImageSource Image { get { return this._image; } }
    }
}
