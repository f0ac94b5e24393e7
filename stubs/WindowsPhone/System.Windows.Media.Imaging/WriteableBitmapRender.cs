// Stand-in of Silverlight for Windows Phone: drawing elements into a bitmap hands on to SkiaSharp.
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using SkiaSharp;

namespace System.Windows.Media.Imaging
{
    public partial class WriteableBitmap
    {
        /// <summary>
        /// A bitmap of the element's size holding the element drawn under the transform.
        /// </summary>
        public WriteableBitmap(UIElement element, Transform transform)
        {
            FrameworkElement framework = element as FrameworkElement;
            int width = framework != null ? (int)Math.Ceiling(framework.ActualWidth) : 0;
            int height = framework != null ? (int)Math.Ceiling(framework.ActualHeight) : 0;
            SetPixels(width, height, new int[width * height]);
            Render(element, transform);
        }

        /// <summary>
        /// Draws over the pixels already there. Only what the code renders is drawn: an Image, a
        /// TextBlock, and a panel's background and children (at Canvas.Left/Top).
        /// </summary>
        public void Render(UIElement element, Transform transform)
        {
            if (PixelBuffer.Length == 0)
            {
                return;
            }

            SKImageInfo info = new SKImageInfo(PixelWidth, PixelHeight, SKColorType.Bgra8888, SKAlphaType.Premul);
            GCHandle handle = GCHandle.Alloc(PixelBuffer, GCHandleType.Pinned);

            try
            {
                // Draws into the pixels at once; in Silverlight the drawing shows only after
                // Invalidate is called.
                using (SKSurface surface = SKSurface.Create(info, handle.AddrOfPinnedObject(), info.RowBytes))
                {
                    Draw(surface.Canvas, element, transform != null ? transform.Value : Matrix.Identity, 1.0);
                    surface.Flush();
                }
            }
            finally
            {
                handle.Free();
            }
        }

        private static void Draw(SKCanvas canvas, UIElement element, Matrix outer, double opacity)
        {
            if (element.Visibility == Visibility.Collapsed)
            {
                return;
            }

            FrameworkElement framework = element as FrameworkElement;
            double width = framework != null ? framework.ActualWidth : 0;
            double height = framework != null ? framework.ActualHeight : 0;
            Matrix matrix = outer;
            // Opacity is multiplied down and applied to each drawing, not to a panel's content as
            // one group as in Silverlight, so overlapping children show through one another.
            opacity *= element.Opacity;

            if (element.RenderTransform != null)
            {
                // The element's own transform turns about RenderTransformOrigin, relative to its size.
                double originX = element.RenderTransformOrigin.X * width, originY = element.RenderTransformOrigin.Y * height;
                Matrix own = Transform.About(originX, originY, element.RenderTransform.Value);
                matrix = Matrix.Multiply(own, outer);
            }

            Image image = element as Image;
            TextBlock text = element as TextBlock;
            Panel panel = element as Panel;

            // Other element types draw nothing and their content is not visited, unlike
            // Silverlight, which renders the whole visual tree.
            if (image != null && image.Source is BitmapSource)
            {
                DrawBitmap(canvas, (BitmapSource)image.Source, width, height, matrix, opacity);
            }
            else if (text != null)
            {
                canvas.SetMatrix(ToSKMatrix(matrix));

                using (SKFont font = text.CreateFont())
                using (SKPaint paint = new SKPaint { IsAntialias = true, Color = ToSKColor(text.Foreground, Colors.Black, opacity) })
                {
                    string[] lines = text.Lines;

                    for (int i = 0; i < lines.Length; ++i)
                    {
                        canvas.DrawText(lines[i], 0, i * font.Spacing - font.Metrics.Ascent, font, paint);
                    }
                }
            }
            else if (panel != null)
            {
                using (SKPaint paint = BrushPaint(panel.Background, width, height, opacity))
                {
                    if (paint != null)
                    {
                        canvas.SetMatrix(ToSKMatrix(matrix));
                        canvas.DrawRect(0, 0, (float)width, (float)height, paint);
                    }
                }

                foreach (UIElement child in panel.Children.ToList())
                {
                    // Every child is placed at Canvas.Left/Top whatever the panel is, so layout
                    // positions in a StackPanel or Grid are not used, unlike Silverlight.
                    Draw(canvas, child, Matrix.Multiply(new Matrix(1, 0, 0, 1, Canvas.GetLeft(child), Canvas.GetTop(child)), matrix), opacity);
                }
            }
        }

        /// <summary>
        /// Draws the bitmap stretched to width x height. Where that maps pixels one to one (moves,
        /// quarter turns, mirrors), nearest sampling keeps every pixel exact.
        /// </summary>
        private static void DrawBitmap(SKCanvas canvas, BitmapSource source, double width, double height, Matrix matrix, double opacity)
        {
            if (source.PixelWidth == 0 || source.PixelHeight == 0)
            {
                return;
            }

            Matrix total = Matrix.Multiply(new Matrix(width / source.PixelWidth, 0, 0, height / source.PixelHeight, 0, 0), matrix);
            SKMatrix sk = ToSKMatrix(total);
            bool aligned = new[] { sk.ScaleX, sk.SkewX, sk.SkewY, sk.ScaleY }.All(v => v == 0 || Math.Abs(v) == 1)
                && Math.Abs(sk.ScaleX) != Math.Abs(sk.SkewX) && sk.TransX == Math.Round(sk.TransX) && sk.TransY == Math.Round(sk.TransY);
            SKSamplingOptions sampling = aligned ? new SKSamplingOptions(SKFilterMode.Nearest) : new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear);

            using (SKImage image = source.ToSKImage())
            using (SKPaint paint = new SKPaint { Color = SKColors.White.WithAlpha((byte)Math.Round(255 * opacity)) })
            {
                canvas.SetMatrix(sk);
                canvas.DrawImage(image, 0, 0, sampling, paint);
            }
        }

        /// <summary>
        /// Entries are rounded to 9 decimals so that cos 90° and the like come out exact.
        /// </summary>
        private static SKMatrix ToSKMatrix(Matrix m)
        {
            Func<double, float> r = v => (float)Math.Round(v, 9);
            return new SKMatrix(r(m.M11), r(m.M21), r(m.OffsetX), r(m.M12), r(m.M22), r(m.OffsetY), 0, 0, 1);
        }

        private static SKColor ToSKColor(Brush brush, Color fallback, double opacity)
        {
            SolidColorBrush solid = brush as SolidColorBrush;
            Color color = solid != null ? solid.Color : fallback;
            double alpha = color.A * opacity * (brush != null ? brush.Opacity : 1.0);
            return new SKColor(color.R, color.G, color.B, (byte)Math.Round(alpha));
        }

        /// <summary>
        /// A solid colour, or a linear gradient between points relative to the width x height box;
        /// null for no brush.
        /// </summary>
        private static SKPaint BrushPaint(Brush brush, double width, double height, double opacity)
        {
            LinearGradientBrush linear = brush as LinearGradientBrush;

            if (brush == null)
            {
                return null;
            }

            // Brushes other than solid colour and linear gradient get a transparent colour here,
            // so such a background shows nothing, unlike Silverlight.
            SKPaint paint = new SKPaint { Color = ToSKColor(brush, Colors.Transparent, opacity) };

            if (linear != null && linear.GradientStops.Count > 0)
            {
                GradientStop[] stops = linear.GradientStops.OrderBy(s => s.Offset).ToArray();
                paint.Color = SKColors.Black.WithAlpha((byte)Math.Round(255 * opacity * brush.Opacity));
                paint.Shader = SKShader.CreateLinearGradient(
                    new SKPoint((float)(linear.StartPoint.X * width), (float)(linear.StartPoint.Y * height)),
                    new SKPoint((float)(linear.EndPoint.X * width), (float)(linear.EndPoint.Y * height)),
                    stops.Select(s => new SKColor(s.Color.R, s.Color.G, s.Color.B, s.Color.A)).ToArray(),
                    stops.Select(s => (float)s.Offset).ToArray(),
                    SKShaderTileMode.Clamp);
            }

            return paint;
        }
    }
}
