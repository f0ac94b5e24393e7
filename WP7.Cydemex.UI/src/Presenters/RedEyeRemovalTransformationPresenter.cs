/*
 * Lets the user remove red eye by tapping an unscaled image inside a scroll viewer. Each tap is
 * mapped to bitmap pixels, and strongly red, saturated pixels in a region around it are turned
 * grey in place in the working bitmap. Two panel settings decide how much red must dominate and
 * how large the region is. Unlike the base presenter, it has its own preview image, so SetSource,
 * Release and ApplyTransformation use that image. The settings change nothing on screen until the
 * next tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WP7.Cydemex.UI.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Presenters
{
    public class RedEyeRemovalTransformationPresenter : GesturedTransformationPresenter
    {
        public RedEyeRemovalTransformationPresenter(ITransformationView view) : base(view) { }

        private ScrollViewer PreviewScroll { get; set; }
        /// <summary>
        /// This is the class's own Image, distinct from View.PreviewImage, which the base class
        /// uses.
        /// </summary>
        private Image PreviewImage { get; set; }

        const int ToleranceIndex = 0;
        const int SizeIndex = 1;

        private double Tolerance { get; set; }
        private double Size { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public override void Initialize()
        {
            CydemexApplication.Instance.UserHistorySteps.Add("RedEyeRemoval");

            View.ConfigurationPanel.Visibility = System.Windows.Visibility.Visible;

            // The tolerance value is later turned into a 0 to 255 red threshold, and the size into
            // a region width in bitmap pixels.
            Cydemex.PropertyModel.DoublePropertyConfiguration toleranceConfiguration = new Cydemex.PropertyModel.DoublePropertyConfiguration(10, 5, 50);
            Cydemex.PropertyModel.DoublePropertyConfiguration sizeConfiguration = new Cydemex.PropertyModel.DoublePropertyConfiguration(50, 20, 100);

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            ConfigurationPanel.ConfigurationUpdated += new EventHandler<Cydemex.Controls.ConfigurationUpdatedEventArgs>(ConfigurationPanel_ConfigurationUpdated);
            ConfigurationPanel.AddConfiguration(Strings.RedEyeRemovalToleranceParam, toleranceConfiguration, "RedEyeRemovalToleranceConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.RedEyeRemovalSizeParam, sizeConfiguration, "RedEyeRemovalSizeConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);

            PreviewImage = new Image();
            // Stretch.None shows the bitmap at its natural size, and the scroll viewer lets the
            // user pan across it.
            PreviewImage.Stretch = System.Windows.Media.Stretch.None;

            PreviewScroll = new ScrollViewer();
            PreviewScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            PreviewScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            PreviewScroll.HorizontalContentAlignment = HorizontalAlignment.Center;
            PreviewScroll.VerticalContentAlignment = VerticalAlignment.Center;
            PreviewScroll.Content = PreviewImage;
            // Places the scroll viewer one Z level below the panel, so the panel is drawn over it
            // where they overlap.
            Canvas.SetZIndex(PreviewScroll, Canvas.GetZIndex(ConfigurationPanel) - 1);        

            View.TransformationGrid.Children.Add(PreviewScroll);
            Grid.SetColumn(PreviewScroll, 0);
            Grid.SetRow(PreviewScroll, 0);

            // base.Initialize runs last because it calls the overridden SetSource, which writes to
            // PreviewImage; that image must already exist.
            base.Initialize();
        }

        /// <summary>
        /// Unlike the base version, this does not touch View.PreviewImage or call UpdatePreview.
        /// StaticBitmap and the shown image are the same object, so pixel edits to StaticBitmap
        /// appear on screen.
        /// </summary>
        public override void SetSource(WriteableBitmap source)
        {
            if (StaticBitmap != null)
                GCHelper.Collect(StaticBitmap);

            StaticBitmap = source;
            PreviewImage.Source = source;
        }

        /// <summary>
        /// Resets the panel and discards all taps by loading a fresh clone of the application
        /// bitmap.
        /// </summary>
        public override void Reset()
        {
            ConfigurationPanel.Reset();
            SetSource(CydemexApplication.Instance.Bitmap.Clone());
        }

        /// <summary>
        /// Hides the panel and removes this class's controls before base.Release unsubscribes input
        /// and passes StaticBitmap to GCHelper.Collect.
        /// </summary>
        public override void Release()
        {
            View.ConfigurationPanel.Visibility = System.Windows.Visibility.Collapsed;
            PreviewImage.Source = null;

            View.TransformationGrid.Children.Remove(PreviewScroll);            
            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
            base.Release();
        }

        /// <summary>
        /// Empty, so settings changes redraw nothing; only taps edit the image.
        /// </summary>
        public override void UpdatePreview()
        {
        }

        /// <summary>
        /// Enables the first menu item and the second button of the main page's application bar.
        /// When the menu is not empty, the bar must hold at least two buttons. This method runs
        /// from the base constructor.
        /// </summary>
        public override void ReconfigureApplicationBar()
        {
            ApplicationBar applicationBar = CydemexApplication.Instance.MainPage.ApplicationBar as ApplicationBar;
            if (applicationBar != null)
            {
                if (applicationBar.MenuItems.Count > 0)
                {
                    bool IsEnabled = true;

                    (applicationBar.MenuItems[0] as ApplicationBarMenuItem).IsEnabled = IsEnabled;
                    (applicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = IsEnabled;
                }
            }
        }

        /// <summary>
        /// Only stores the new value and does not refresh anything; the settings take effect on the
        /// next tap.
        /// </summary>
        void ConfigurationPanel_ConfigurationUpdated(object sender, Cydemex.Controls.ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case ToleranceIndex:
                    this.Tolerance = Convert.ToDouble(e.NewValue);
                    break;

                case SizeIndex:
                    this.Size = Convert.ToDouble(e.NewValue);                    
                    break;

                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Acts only on taps that land on an Image and ignores any exception. The ratio of
        /// displayed width to bitmap width converts both the size and the tap point to bitmap
        /// pixels. For example, with 480 shown for a 960 pixel wide bitmap, ratio is 0.5, Size 50
        /// gives a 100 pixel region, and a tap at (100, 40) maps to pixel (200, 80). Tolerance 10
        /// becomes a threshold of 10 / 100 * 255 = 25.5.
        /// </summary>
        protected override void OnGestureListenerTap(Microsoft.Phone.Controls.GestureEventArgs e)
        {
            try
            {
                if (e.OriginalSource is Image)
                {
                    double ratio = PreviewImage.ActualWidth / CydemexApplication.Instance.Bitmap.PixelWidth;
                    int bitmapSize = (int)(this.Size / ratio);
                    var clickPosition = e.GetPosition(PreviewImage);
                    RemoveRedEye((int)(clickPosition.X / ratio), (int)(clickPosition.Y / ratio), bitmapSize, Tolerance / 100 * 255);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Walks a size by size square around (x, y), skipping pixels outside the bitmap. It also
        /// skips pixels whose MathHelper.Distance from the tap, divided by half the size, exceeds
        /// 1. Pixels are packed ARGB ints, so each channel is read by shifting and truncating to a
        /// byte.
        /// </summary>
        private void RemoveRedEye(int x, int y, int size, double tolerance)
        {
            WriteableBitmap wb = this.StaticBitmap;
            int[] pixels = wb.Pixels;
            int w = wb.PixelWidth;
            int h = wb.PixelHeight;

            double halfSizeDouble = size / 2.0;
            // Half size is rounded down, so the square of size by size pixels is centred on the
            // tap: size 7 gives offsets from -3 to 3.
            int halfSizeInt = (int)halfSizeDouble;

            for (int j = 0; j < size; ++j)
            {
                int actualY = y + j - halfSizeInt;
                // subY and subX are offsets from the tap point, used only to measure distance.
                double subY = actualY - y;

                for (int i = 0; i < size; ++i)
                {                    
                    int actualX = x + i - halfSizeInt;

                    double subX = actualX - x;
                    if (!PixelOps.IsPixelInside(w, h, actualX, actualY))
                        continue;

                    double distance = MathHelper.Distance(subX, subY) / halfSizeDouble;
                    if (distance > 1)
                        continue;

                    int pixelIndex = actualY * w + actualX;
                    int color = pixels[pixelIndex];

                    byte a = (byte)(color >> 24);
                    byte r = (byte)(color >> 16);
                    byte g = (byte)(color >> 8);
                    byte b = (byte)(color);

                    // redExcess is how far red exceeds the larger of green and blue; it is
                    // negative when red is not the largest channel.
                    double redExcess = r - Math.Max(g, b);

                    double minValue = Math.Min(r, Math.Min(g, b));
                    double maxValue = Math.Max(r, Math.Max(g, b));
                    double difference = maxValue - minValue;
                    double saturation;

                    // Saturation is (max - min) / max, and black or any grey gives 0 without
                    // dividing by zero. For r 200, g 60, b 50, saturation is 150 / 200 = 0.75 and
                    // redExcess is 140, so with threshold 25.5 the pixel is changed.
                    if (maxValue == 0 || difference == 0)
                    {
                        saturation = 0;
                    }
                    else
                    {
                        saturation = difference / maxValue;
                    }

                    // Red is first set to the average of green and blue, then a grey is taken from
                    // weights 306, 601 and 117. These sum to 1024, so the shift by 10 keeps the
                    // result in 0 to 255. For g 60 and b 50, r becomes 55 and grey is (5850 +
                    // 36060 + 16830) >> 10 = 57.
                    if (redExcess > tolerance && saturation > 0.4)
                    {                                         
                        r = (byte)((g + b) / 2);
                        byte GrayColor = (byte)((117 * b + 601 * g + 306 * r) >> 10);
                        r = GrayColor;
                        g = GrayColor;
                        b = GrayColor;
                    }

                    // Alpha is kept, and every pixel inside the region is written back, whether it
                    // changed or not.
                    pixels[pixelIndex] = (a << 24) | (r << 16) | (g << 8) | b;
                }
            }

            // Invalidate makes the edited pixels show in PreviewImage, which displays this same
            // bitmap.
            wb.Invalidate();
        }

        /// <summary>
        /// Same as the base version but copies from this class's own PreviewImage. It records the
        /// step with AnalyticsHelper after the try block, whether the commit succeeded or failed.
        /// </summary>
        public override void ApplyTransformation()
        {
            try
            {
                this.IsRunning = true;

                GCHelper.Collect(View.CurrentAfterPhoto);
                GCHelper.Collect(CydemexApplication.Instance.Bitmap);

                CydemexApplication.Instance.Bitmap = new WriteableBitmap(PreviewImage.Source as WriteableBitmap);
                View.CurrentAfterPhoto = CydemexApplication.Instance.Bitmap;
                CydemexApplication.Instance.BitmapModified = true;

                OnSuccess();
            }
            catch (Exception)
            {
                OnFail();
            }
            finally
            {
                this.IsRunning = false;
            }

            AnalyticsHelper.Instance.Track("Image", "RedEyeRemoval");
        }
    }
}
