// Stand-in for FFImageLoading.Forms' CachedImage: an Image that shows its loading placeholder until its source is read, and its error placeholder when that fails.
using System;
using System.Threading;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create("LoadingPlaceholder", typeof(ImageSource), typeof(CachedImage), null);
        public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create("ErrorPlaceholder", typeof(ImageSource), typeof(CachedImage), null);
        public static new readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(CachedImage), null, propertyChanged: (b, o, n) => ((CachedImage)b).Load((ImageSource)n));

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource LoadingPlaceholder { get => (ImageSource)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }
        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource ErrorPlaceholder { get => (ImageSource)GetValue(ErrorPlaceholderProperty); set => SetValue(ErrorPlaceholderProperty, value); }
        [TypeConverter(typeof(ImageSourceConverter))]
        public new ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        private async void Load(ImageSource source)
        {
            if (!(source is IStreamImageSource streamSource))
            {
                base.Source = source;
                return;
            }
            base.Source = LoadingPlaceholder;
            try
            {
                // The stream is opened only to check that the source can be read, and is then
                // disposed. Nothing is decoded or cached here, whereas FFImageLoading keeps loaded
                // images in its memory and disk caches.
                using (var stream = await streamSource.GetStreamAsync(CancellationToken.None))
                {
                    if (stream == null)
                    {
                        throw new InvalidOperationException();
                    }
                }
                if (Source == source)
                {
                    base.Source = source;
                }
            }
            catch (Exception)
            {
                if (Source == source)
                {
                    base.Source = ErrorPlaceholder;
                }
            }
        }
    }
}
