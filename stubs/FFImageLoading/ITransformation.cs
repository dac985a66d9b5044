// Stands in for FFImageLoading.Work.ITransformation of the Xamarin.FFImageLoading package: a step
// applied to an image's pixels after it is decoded.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        /// <summary>
        /// Identifies the transformation and its settings; images are cached under their source
        /// plus these keys.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Transforms pixels in place: 4 bytes per pixel, in R, G, B, A order.
        /// </summary>
        void Transform(byte[] rgbaPixels);
    }
}
