// Stands in for FFImageLoading.Forms.CachedImage of the Xamarin.FFImageLoading.Forms package: an
// image view that loads its Source through a cache and applies Transformations. Without
// renderers nothing is decoded; the view keeps what it would load and under which cache key.
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null,
                propertyChanged: (bindable, oldValue, newValue) => ((CachedImage)bindable).ReloadImage());

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public static readonly BindableProperty TransformationsProperty =
            BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage), null,
                defaultValueCreator: bindable => new List<ITransformation>());

        /// <summary>
        /// Applied in order to the loaded image.
        /// </summary>
        public List<ITransformation> Transformations
        {
            get => (List<ITransformation>)GetValue(TransformationsProperty);
            set => SetValue(TransformationsProperty, value);
        }

        /// <summary>
        /// Cache key of the image last loaded: the source and the transformations' keys.
        /// </summary>
        public string LoadedKey { get; private set; }

        /// <summary>
        /// Loads the image again, for instance after a transformation changed.
        /// </summary>
        public void ReloadImage()
        {
            LoadedKey = Source == null ? null : string.Join(";",
                new[] { SourceKey(Source) }.Concat(Transformations.Select(t => t.Key)));
            OnPropertyChanged(nameof(LoadedKey));
        }

        static string SourceKey(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return source.GetType().Name + "#" + source.GetHashCode();
            }
        }
    }
}
