/*
 * Lets the user pick an aspect ratio, covers the part of the preview that would be cut away with a
 * half-transparent grey overlay, and crops the app's bitmap to that ratio on apply. Initialize
 * builds the option panel and the overlay, shows a clone of the current bitmap and draws the first
 * overlay. After that, preview size changes, grid size changes and option changes all redraw it
 * through UpdateFrosting. ApplyTransformation replaces CydemexApplication.Instance.Bitmap with the
 * cropped result and raises Success or Fail. Reset and UpdatePreview rely on the panel and overlay
 * that Initialize creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using Microsoft.Phone.Shell;

namespace WP7.Cydemex.UI.Presenters
{
    public class AspectRatioTransformationPresenter : ITransformationPresenter
    {
        #region Const Vars
        /// <summary>
        /// Index of the single setting in the panel; a ConfigurationUpdated event with any other
        /// index throws.
        /// </summary>
        const int AspectRatioIndex = 0;
        #endregion

        #region Private Properties
        /// <summary>
        /// Set only by ConfigurationPanel_ConfigurationUpdated, and read both when drawing the
        /// overlay and when cropping.
        /// </summary>
        AspectsRatios AspectRatio { get; set; }
        /// <summary>
        /// Rendered size of the preview image; a zero width or height means layout has not sized it
        /// yet, and the overlay is then not drawn.
        /// </summary>
        Size PreviewImageSize { get; set; }
        /// <summary>
        /// Grey overlay over the preview area; its Clip limits it to the strips that lie outside
        /// the chosen ratio.
        /// </summary>
        Rectangle FrostRect { get; set; }
        private ConfigurationPanel ConfigurationPanel { get; set; }
        #endregion

        #region Constructor
        public AspectRatioTransformationPresenter(ITransformationView view)
        {
            View = view;

            IsRunning = false;
            ReconfigureApplicationBar();
        }

        /// <summary>
        /// Release touches UI elements, which can throw when called from the finalizer thread; the
        /// empty catch keeps such an exception from escaping the finalizer.
        /// </summary>
        ~AspectRatioTransformationPresenter()
        {
            try
            {
                Release();
            }
            catch
            {
            }
        }

        #endregion

        #region Eventhandler

        void PreviewImage_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            PreviewImageSize = e.NewSize;

            UpdateFrosting();
        }

        /// <summary>
        /// The grid size only affects the centring offsets, so a redraw is worthwhile only once a
        /// preview size is known.
        /// </summary>
        void TransformationGrid_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (PreviewImageSize.Width != 0 && PreviewImageSize.Height != 0)
                UpdateFrosting();
        }

        void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case AspectRatioIndex:
                    AspectRatio = (AspectsRatios)e.NewValue;
                    break;
                default:
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the overlay clip from four rectangles around the kept area: a full-width strip
        /// above it, strips to its left and right, and a full-width strip below it. Offsets centre
        /// the image in the grid and are clamped to 0 when the image is larger than the grid.
        /// Example: a 300×200 preview in a 400×300 grid gives offsets of (50, 50). A kept rect of
        /// (50, 0, 200, 200) then gives a zero-height top strip, a left strip of (50, 50, 50, 200),
        /// a right strip of (300, 50, 50, 200) and a zero-height bottom strip.
        /// </summary>
        private void UpdateFrosting()
        {
            if (PreviewImageSize.Width == 0 || PreviewImageSize.Height == 0)
                return;

            // Rendering the element as it is now displayed gives a snapshot at the on-screen size,
            // so the kept rect comes out in the same units as PreviewImageSize.
            WriteableBitmap bmp = new WriteableBitmap(View.PreviewImage, null);
            var newImageRect = bmp.CalculateAspectRatioRect(AspectRatio);
            GCHelper.Collect(bmp);

            double offsetX = Math.Max(View.TransformationGrid.ActualWidth / 2 - PreviewImageSize.Width / 2, 0);
            double offsetY = Math.Max(View.TransformationGrid.ActualHeight / 2 - PreviewImageSize.Height / 2, 0);

            var geometryGroup = new GeometryGroup();
            geometryGroup.FillRule = FillRule.Nonzero;

            var top = new RectangleGeometry();
            top.Rect = new Rect(offsetX, offsetY, PreviewImageSize.Width, newImageRect.Y);
            geometryGroup.Children.Add(top);

            var left = new RectangleGeometry();
            left.Rect = new Rect(offsetX, offsetY + newImageRect.Y, newImageRect.X, newImageRect.Height);
            geometryGroup.Children.Add(left);

            var right = new RectangleGeometry();
            // Clamped to 0 so that a kept rect reaching the right edge cannot produce a negative
            // width, which Rect does not accept; the bottom strip is clamped the same way.
            right.Rect = new Rect(offsetX + newImageRect.X + newImageRect.Width, offsetY + newImageRect.Y, Math.Max(PreviewImageSize.Width - newImageRect.Width - newImageRect.X, 0), newImageRect.Height);
            geometryGroup.Children.Add(right);
            
            var bottom = new RectangleGeometry();
            bottom.Rect = new Rect(offsetX, offsetY + newImageRect.Y + newImageRect.Height, PreviewImageSize.Width, Math.Max(PreviewImageSize.Height - newImageRect.Height - newImageRect.Y, 0));
            geometryGroup.Children.Add(bottom);

            FrostRect.Clip = geometryGroup;
        }
        #endregion
        
        #region ITransformationPresenter Members
        public ITransformationView View { get; set; }
        public bool IsRunning { get; protected set; }
        public virtual void Initialize()
        {
            CydemexApplication.Instance.UserHistorySteps.Add("AspectRatio");
            View.ConfigurationPanel.Visibility = Visibility.Visible;
            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            ConfigurationPanel.ConfigurationUpdated += new EventHandler<ConfigurationUpdatedEventArgs>(ConfigurationPanel_ConfigurationUpdated);
            ConfigurationPanel.AddEnumConfiguration<AspectsRatios>(string.Empty, new EnumPropertyConfiguration<AspectsRatios>(AspectsRatios.None), 
                new Dictionary<AspectsRatios,string>()
                {
                    {AspectsRatios.None, Strings.AspectRatioOriginalOption},
                    {AspectsRatios.OneOne, Strings.AspectRatioOneOneOption},
                    {AspectsRatios.FourThree, Strings.AspectRatioFourThreeOption},
                    {AspectsRatios.ThreeTwo, Strings.AspectRatioThreeTwoOption},
                    {AspectsRatios.SixteenNine, Strings.AspectRatioSixteenNineOption},
                }, "AspectRatioConfigurationKey");
            View.PreviewImage.IsHitTestVisible = true;
            FrostRect = new Rectangle();
            FrostRect.CacheMode = new BitmapCache();
            FrostRect.Fill = new SolidColorBrush(new Color()
            {
                A = 128, R = 128, G = 128, B = 128
            });
            // Hit testing is off so taps pass through the overlay to the preview beneath it.
            FrostRect.IsHitTestVisible = false;
            View.TransformationGrid.Children.Add(FrostRect);
            Grid.SetColumn(FrostRect, 0);
            Grid.SetRow(FrostRect, 1);
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
            // Raising the panel's Z index above the grid keeps the options drawn above the
            // overlay, which lives inside the grid.
            Canvas.SetZIndex(View.ConfigurationPanel, Canvas.GetZIndex(View.TransformationGrid) + 1);

            //Prepare preview
            SetSource(CydemexApplication.Instance.Bitmap.Clone());

            // Forcing a layout pass gives the preview its ActualWidth and ActualHeight now, so the
            // first overlay can be drawn without waiting for a SizeChanged event.
            View.TransformationGrid.InvalidateArrange();
            View.TransformationGrid.InvalidateMeasure();
            View.TransformationGrid.UpdateLayout();

            PreviewImageSize = new Size(View.PreviewImage.ActualWidth, View.PreviewImage.ActualHeight);
            UpdateFrosting();

            View.TransformationGrid.SizeChanged += new SizeChangedEventHandler(TransformationGrid_SizeChanged);

        }
        /// <summary>
        /// The chosen AspectRatio changes here only if the panel's reset raises
        /// ConfigurationUpdated; the overlay is redrawn once a preview size is known.
        /// </summary>
        public virtual void Reset()
        {
            ConfigurationPanel.Reset();

            if (PreviewImageSize.Width != 0 && PreviewImageSize.Height != 0)
                UpdateFrosting();

        }
        /// <summary>
        /// Removes what Initialize and SetSource attached to the shared view and clears the preview
        /// source.
        /// </summary>
        public virtual void Release()
        {
            View.ConfigurationPanel.Visibility = System.Windows.Visibility.Collapsed;
            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
            View.TransformationGrid.SizeChanged -= TransformationGrid_SizeChanged;

            View.PreviewImage.IsHitTestVisible = false;
            View.PreviewImage.SizeChanged -= PreviewImage_SizeChanged;
            View.PreviewImage.Source = null;
            View.TransformationGrid.Children.Remove(FrostRect);
        }
        #endregion

        /// <summary>
        /// The size handler is hooked before the source is set, so the new size that the image
        /// produces triggers an overlay redraw.
        /// </summary>
        public void SetSource(WriteableBitmap source)
        {
            View.PreviewImage.SizeChanged += PreviewImage_SizeChanged;
            View.PreviewImage.Source = source;
        }
        public void UpdatePreview()
        {
           UpdateFrosting();
        }

        /// <summary>
        /// Crops a copy of the shown preview to the chosen ratio and makes the result both the app
        /// bitmap and the view's after photo. The old bitmaps are handed to GCHelper first, while
        /// the preview source still holds the pixels. Any exception is tracked and reported through
        /// Fail, and IsRunning is true only while this method runs.
        /// </summary>
        public void ApplyTransformation()
        {
            try
            {
                IsRunning = true;
                // clear the memory
                GCHelper.Collect(View.CurrentAfterPhoto);
                GCHelper.Collect(CydemexApplication.Instance.Bitmap);

                var wbmp = new WriteableBitmap(View.PreviewImage.Source as WriteableBitmap);
                CydemexApplication.Instance.Bitmap = wbmp.CropToAspectRatio(AspectRatio);

                View.CurrentAfterPhoto = CydemexApplication.Instance.Bitmap;
                CydemexApplication.Instance.BitmapModified = true;
                GCHelper.Collect(wbmp);

                OnSuccess();
                AnalyticsHelper.Instance.Track("Image", "AspectRatio");
            }
            catch (Exception ex)
            {
                AnalyticsHelper.Instance.Track("Bug", "AspectRatio", Utils.FormatExceptionMessage(ex));
                OnFail();
            }
            finally
            {
                IsRunning = false;
            }
        }

        #region EventHandler
        public event EventHandler Success;
        protected void OnSuccess()
        {
            if (Success != null)
                Success(this, new EventArgs());
        }

        public event EventHandler Fail;
        protected void OnFail()
        {
            if (Fail != null)
                Fail(this, new EventArgs());
        }

        #endregion
        /// <summary>
        /// Acts only when the page has a bar with at least one menu item; it then also needs at
        /// least two buttons, because it indexes Buttons[1].
        /// </summary>
        public virtual void ReconfigureApplicationBar()
        {
            var appbar = (ApplicationBar)CydemexApplication.Instance.MainPage.ApplicationBar;
            if (appbar != null && appbar.MenuItems.Count > 0)
            {
                (appbar.MenuItems[0] as ApplicationBarMenuItem).IsEnabled = true;
                (appbar.Buttons[1] as ApplicationBarIconButton).IsEnabled = true;
            }
        }
    }
}
