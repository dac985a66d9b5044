// Stands in for FFImageLoading.Transformations.ColorSpaceTransformation of the
// Xamarin.FFImageLoading.Transformations package: recolours an image through a 5x5 RGBAW matrix.
using System;
using System.Linq;
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class ColorSpaceTransformation : ITransformation
    {
        /// <summary>
        /// The package's default: the colours are inverted.
        /// </summary>
        static float[][] InvertColorMatrix => new[]
        {
            new float[] { -1, 0, 0, 0, 0 },
            new float[] { 0, -1, 0, 0, 0 },
            new float[] { 0, 0, -1, 0, 0 },
            new float[] { 0, 0, 0, 1, 0 },
            new float[] { 1, 1, 1, 0, 1 },
        };

        public ColorSpaceTransformation() : this(InvertColorMatrix)
        {
        }

        public ColorSpaceTransformation(float[][] rgbawMatrix)
        {
            RGBAWMatrix = rgbawMatrix;
        }

        /// <summary>
        /// Row i holds what input channel i (R, G, B, A, then W = 1 for a constant offset) adds to
        /// each output channel R, G, B, A; channels are taken as 0..1.
        /// </summary>
        public float[][] RGBAWMatrix { get; set; }

        public string Key => "ColorSpaceTransformation," +
            (RGBAWMatrix == null ? "null" : string.Join(",", RGBAWMatrix.Select(row => string.Join(",", row))));

        public void Transform(byte[] rgbaPixels)
        {
            var m = RGBAWMatrix;
            if (m == null || rgbaPixels == null)
                return;
            var input = new float[5];
            for (int p = 0; p + 3 < rgbaPixels.Length; p += 4)
            {
                for (int c = 0; c < 4; c++)
                    input[c] = rgbaPixels[p + c] / 255f;
                input[4] = 1;
                for (int c = 0; c < 4; c++)
                {
                    float value = 0;
                    for (int i = 0; i < 5; i++)
                        value += input[i] * m[i][c];
                    rgbaPixels[p + c] = (byte)Math.Round(Math.Clamp(value, 0, 1) * 255);
                }
            }
        }
    }
}
