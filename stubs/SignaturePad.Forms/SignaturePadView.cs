// Stand-in for SignaturePad.Forms' SignaturePadView: holds the drawn strokes and renders them to an image stream with SkiaSharp.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    /// <summary>
    /// Only Png is defined here, unlike the library's enum, which also offers Jpeg.
    /// </summary>
    public enum SignatureImageFormat
    {
        Png
    }

    public class SignaturePadView : Grid
    {
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create("StrokeColor", typeof(Color), typeof(SignaturePadView), Color.Black);
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create("StrokeWidth", typeof(float), typeof(SignaturePadView), 2f);
        public static readonly BindableProperty CaptionTextProperty = BindableProperty.Create("CaptionText", typeof(string), typeof(SignaturePadView), null);
        public static readonly BindableProperty BackgroundImageProperty = BindableProperty.Create("BackgroundImage", typeof(ImageSource), typeof(SignaturePadView), null);
        public static readonly BindableProperty BackgroundImageAspectProperty = BindableProperty.Create("BackgroundImageAspect", typeof(Aspect), typeof(SignaturePadView), Aspect.AspectFit);
        public static readonly BindableProperty BackgroundImageOpacityProperty = BindableProperty.Create("BackgroundImageOpacity", typeof(double), typeof(SignaturePadView), 1d);
        private static readonly BindablePropertyKey IsBlankPropertyKey = BindableProperty.CreateReadOnly("IsBlank", typeof(bool), typeof(SignaturePadView), true);
        public static readonly BindableProperty IsBlankProperty = IsBlankPropertyKey.BindableProperty;

        private readonly List<Point[]> strokes = new List<Point[]>();

        /// <summary>
        /// Only the background image and the caption are added as children, so this stub takes no
        /// touch drawing and gets strokes only through the Strokes setter, unlike the library's
        /// view, which records the strokes a user draws on it.
        /// </summary>
        public SignaturePadView()
        {
            var background = new Image();
            background.SetBinding(Image.SourceProperty, new Binding(nameof(BackgroundImage), source: this));
            background.SetBinding(Image.AspectProperty, new Binding(nameof(BackgroundImageAspect), source: this));
            background.SetBinding(OpacityProperty, new Binding(nameof(BackgroundImageOpacity), source: this));
            var caption = new Label { VerticalOptions = LayoutOptions.End, HorizontalTextAlignment = TextAlignment.Center };
            caption.SetBinding(Label.TextProperty, new Binding(nameof(CaptionText), source: this));
            Children.Add(background);
            Children.Add(caption);
        }

        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public float StrokeWidth { get => (float)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public string CaptionText { get => (string)GetValue(CaptionTextProperty); set => SetValue(CaptionTextProperty, value); }
        public ImageSource BackgroundImage { get => (ImageSource)GetValue(BackgroundImageProperty); set => SetValue(BackgroundImageProperty, value); }
        public Aspect BackgroundImageAspect { get => (Aspect)GetValue(BackgroundImageAspectProperty); set => SetValue(BackgroundImageAspectProperty, value); }
        public double BackgroundImageOpacity { get => (double)GetValue(BackgroundImageOpacityProperty); set => SetValue(BackgroundImageOpacityProperty, value); }
        public bool IsBlank => (bool)GetValue(IsBlankProperty);

        public IEnumerable<IEnumerable<Point>> Strokes
        {
            get => strokes;
            set
            {
                strokes.Clear();
                strokes.AddRange((value ?? Enumerable.Empty<IEnumerable<Point>>()).Select(s => s.ToArray()).Where(s => s.Length > 0));
                SetValue(IsBlankPropertyKey, strokes.Count == 0);
            }
        }

        public IEnumerable<Point> Points => strokes.SelectMany(s => s);

        public void Clear()
        {
            Strokes = null;
        }

        /// <summary>
        /// The format argument is ignored and the image is always encoded as PNG, unlike the
        /// library, which encodes to the format asked for.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format)
        {
            if (IsBlank)
            {
                return Task.FromResult<Stream>(null);
            }
            var points = Points.ToList();
            float pad = StrokeWidth + 5, left = (float)points.Min(p => p.X) - pad, top = (float)points.Min(p => p.Y) - pad;
            int width = (int)(points.Max(p => p.X) - left + pad), height = (int)(points.Max(p => p.Y) - top + pad);
            using (var surface = SKSurface.Create(new SKImageInfo(width, height)))
            using (var paint = new SKPaint { Color = ToSk(StrokeColor), StrokeWidth = StrokeWidth, Style = SKPaintStyle.Stroke, StrokeCap = SKStrokeCap.Round, StrokeJoin = SKStrokeJoin.Round, IsAntialias = true })
            {
                var background = BackgroundColor == Color.Default ? Color.White : BackgroundColor;
                surface.Canvas.Clear(ToSk(background));
                foreach (var stroke in strokes)
                {
                    using (var path = new SKPath())
                    {
                        path.MoveTo((float)stroke[0].X - left, (float)stroke[0].Y - top);
                        foreach (var point in stroke)
                        {
                            path.LineTo((float)point.X - left, (float)point.Y - top);
                        }
                        surface.Canvas.DrawPath(path, paint);
                    }
                }
                using (var image = surface.Snapshot())
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return Task.FromResult<Stream>(new MemoryStream(data.ToArray()));
                }
            }
        }

        private static SKColor ToSk(Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
