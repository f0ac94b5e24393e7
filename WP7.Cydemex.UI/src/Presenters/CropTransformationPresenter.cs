/*
 * Lets the user drag a crop rectangle over the preview and crops the application bitmap to it.
 * Initialize lays a translucent grey rectangle and a canvas holding a movable, resizable adorner
 * over the preview, and clips the grey rectangle so that only the area outside the crop box is
 * dimmed. Whenever the preview or the grid changes size, or Reset is called, the crop box is
 * re-centred at 80% of the preview. ApplyTransformation divides the adorner's screen coordinates
 * by its zoom to get bitmap pixels, replaces the application bitmap with the cropped one and
 * reports through Success or Fail. Release unhooks the handlers and removes the two layers that
 * Initialize added.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WP7.Cydemex.Adorners;
using WP7.Cydemex.Adorners.Frames;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.UI.Views;
using System.Windows.Shapes;

namespace WP7.Cydemex.UI.Presenters
{
    public class CropTransformationPresenter : ITransformationPresenter
    {
        private Rectangle _frostRect;
        private Canvas _canvas;
        private Adorner _cropAdorner;
        private CropFrame _cropFrame;
        private Size _previewImageSize;

        public CropTransformationPresenter(ITransformationView view)
        {
            View = view;
            IsRunning = false;

            ReconfigureApplicationBar();
        }

        /// <summary>
        /// Runs Release at finalization and discards any exception it throws.
        /// </summary>
        ~CropTransformationPresenter()
        {
            try
            {
                Release();
            }
            catch { }
        }

        void TransformationGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            View.HideHelp();
        }

        void View_PageOrientationChanged(object sender, Microsoft.Phone.Controls.OrientationChangedEventArgs e)
        {
        }

        /// <summary>
        /// Hooked in SetSource. It records the displayed size, which UpdateFrosting and the
        /// zero-size guards depend on, then re-lays the frame.
        /// </summary>
        void PreviewImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _previewImageSize = e.NewSize;
            ResetCropFrame(e.NewSize.Width, e.NewSize.Height);
            UpdateFrosting();
        }

        /// <summary>
        /// Skipped while the preview size is still zero, because the frame and the frosting are
        /// computed from it.
        /// </summary>
        void TransformationGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if(_previewImageSize.Width != 0 && _previewImageSize.Height != 0)
            {
                ResetCropFrame(_previewImageSize.Width,_previewImageSize.Height);
                UpdateFrosting();
            }
        }

        /// <summary>
        /// Zoom is the displayed width divided by the bitmap's pixel width; for example, 400 wide
        /// for a 1600 px bitmap gives 0.25. The bounds are the preview centred in the grid, and the
        /// box is inset 10% on each side. For 400 by 300 that gives X 40, Y 30, Width 320 and
        /// Height 240.
        /// </summary>
        private void ResetCropFrame(double w, double h)
        {
            _cropAdorner.Zoom = w / CydemexApplication.Instance.Bitmap.PixelWidth;
            double x = View.TransformationGrid.ActualWidth / 2 - w / 2;
            double y = View.TransformationGrid.ActualHeight / 2 - h / 2;
            double width = w, height = h;

            _cropAdorner.SetBounds(x, y, width, height);
            _cropAdorner.X = width * 0.1;
            _cropAdorner.Y = height * 0.1;
            _cropAdorner.Width = width - (width * 0.2);
            _cropAdorner.Height = height - (height * 0.2);
        }

        /// <summary>
        /// Builds four bands around the crop box, top, left, right and bottom, with the box's X and
        /// Y taken relative to the preview's top-left corner. With the 400 by 300 example the top
        /// band is 400 by 30, the left band 40 by 240, the right band starts at 360 and is 40 wide,
        /// and the bottom band starts at 270 and is 30 high.
        /// </summary>
        private void UpdateFrosting()
        {
            // The preview's offset inside the grid is clamped at 0, for a preview larger than the
            // grid.
            var outerLeft = Math.Max(View.TransformationGrid.ActualWidth / 2 - _previewImageSize.Width / 2, 0);
            var outerTop = Math.Max(View.TransformationGrid.ActualHeight / 2 - _previewImageSize.Height / 2, 0);

            GeometryGroup geomFrosting = new GeometryGroup();
            geomFrosting.FillRule = FillRule.Nonzero;

            RectangleGeometry geomFrostingTop = new RectangleGeometry();
            geomFrostingTop.Rect = new Rect(outerLeft, outerTop, _previewImageSize.Width, _cropAdorner.Y);
            geomFrosting.Children.Add(geomFrostingTop);

            RectangleGeometry geomFrostingLeft = new RectangleGeometry();
            geomFrostingLeft.Rect = new Rect(outerLeft, outerTop + _cropAdorner.Y, _cropAdorner.X, _cropAdorner.Height);
            geomFrosting.Children.Add(geomFrostingLeft);

            RectangleGeometry geomFrostingRight = new RectangleGeometry();
            // The width is clamped at 0 so that a box reaching the right edge gives an empty band
            // instead of a negative one.
            geomFrostingRight.Rect = new Rect(outerLeft + _cropAdorner.X + _cropAdorner.Width, outerTop + _cropAdorner.Y,
                Math.Max(_previewImageSize.Width - _cropAdorner.Width - _cropAdorner.X, 0), _cropAdorner.Height);
            geomFrosting.Children.Add(geomFrostingRight);

            RectangleGeometry geomFrostingBottom = new RectangleGeometry();
            geomFrostingBottom.Rect = new Rect(outerLeft, outerTop + _cropAdorner.Y + _cropAdorner.Height,
                _previewImageSize.Width, Math.Max(_previewImageSize.Height - _cropAdorner.Height - _cropAdorner.Y, 0));
            geomFrosting.Children.Add(geomFrostingBottom);

            // Clipping the grey rectangle to these bands leaves the inside of the crop box
            // undimmed.
            _frostRect.Clip = geomFrosting;
        }

        #region ITransformationPresenter Members

        public ITransformationView View
        {
            get;
            set;
        }

        public bool IsRunning
        {
            get;
            protected set;
        }

        /// <summary>
        /// Order matters here. The grey rectangle is added before the canvas so the adorner draws
        /// above it, and the frame is sized before SetSource hooks the size handler.
        /// </summary>
        public virtual void Initialize()
        {
            // Each Initialize records one Crop step in the user history.
            CydemexApplication.Instance.UserHistorySteps.Add("Crop");
            
            View.ConfigurationPanel.Visibility = Visibility.Collapsed;

            View.PageOrientationChanged += View_PageOrientationChanged;

            View.PreviewImage.IsHitTestVisible = true;

            _frostRect = new Rectangle();
            _frostRect.CacheMode = new BitmapCache();
            _frostRect.Fill = new SolidColorBrush(new Color { A = 128, B = 128, G = 128, R = 128 });
            // The grey layer ignores touches, so only the canvas with the adorner above it can
            // take them.
            _frostRect.IsHitTestVisible = false;
            View.TransformationGrid.Children.Add(_frostRect);
            Grid.SetColumn(_frostRect, 0);
            Grid.SetRow(_frostRect, 1);

            _canvas = new Canvas();

            View.TransformationGrid.Children.Add(_canvas);
            Grid.SetColumn(_canvas, 0);
            Grid.SetRow(_canvas, 1);

            _cropFrame = new CropFrame();

            _cropAdorner = new Adorner();
            _cropAdorner.Updated += CropAdorner_Updated;
            _cropAdorner.SetAdornerFrame(_cropFrame);

            _cropAdorner.CanResize = true;
            _cropAdorner.CanMove = true;
            _cropAdorner.CanRotate = false;

            _canvas.Children.Add(_cropAdorner);

            // This size is zero if the preview has not been laid out yet; PreviewImage_SizeChanged
            // redoes the frame once the image gets a real size.
            _previewImageSize = new Size(View.PreviewImage.ActualWidth, View.PreviewImage.ActualHeight);
            ResetCropFrame(_previewImageSize.Width,_previewImageSize.Height);

            SetSource(CydemexApplication.Instance.Bitmap.Clone());

            UpdateFrosting();

            View.TransformationGrid.MouseLeftButtonDown += TransformationGrid_MouseLeftButtonDown;
            View.TransformationGrid.SizeChanged += TransformationGrid_SizeChanged;
        }

        /// <summary>
        /// Uses the same zero-size guard as TransformationGrid_SizeChanged, so it does nothing
        /// before the preview has been measured.
        /// </summary>
        public virtual void Reset()
        {
            if (_previewImageSize.Width != 0 && _previewImageSize.Height != 0)
            {
                ResetCropFrame(_previewImageSize.Width, _previewImageSize.Height);
                UpdateFrosting();
            }
        }

        /// <summary>
        /// Re-clips the frosting each time the user moves or resizes the adorner.
        /// </summary>
        private void CropAdorner_Updated()
        {
            UpdateFrosting();
        }

        /// <summary>
        /// Undoes Initialize and SetSource: it detaches every handler they attached, clears the
        /// preview source and removes both layers.
        /// </summary>
        public virtual void Release()
        {
            View.PageOrientationChanged -= View_PageOrientationChanged;

            View.TransformationGrid.MouseLeftButtonDown -= TransformationGrid_MouseLeftButtonDown;
            View.TransformationGrid.SizeChanged -= TransformationGrid_SizeChanged;
            
            View.PreviewImage.IsHitTestVisible = false;
            View.PreviewImage.SizeChanged -= PreviewImage_SizeChanged;
            View.PreviewImage.Source = null;
            
            View.TransformationGrid.Children.Remove(_canvas);
            View.TransformationGrid.Children.Remove(_frostRect);
        }

        /// <summary>
        /// Each call attaches PreviewImage_SizeChanged; Release detaches it.
        /// </summary>
        public void SetSource(WriteableBitmap source)
        {
            View.PreviewImage.SizeChanged += PreviewImage_SizeChanged;
            View.PreviewImage.Source = source;
        }

        public void UpdatePreview()
        {
        }

        /// <summary>
        /// Converts the adorner's screen box to bitmap pixels. With zoom 0.25, X 40 becomes 160 and
        /// Width 320 becomes 1280. A box that rounds to zero or less is reported through Fail.
        /// IsRunning is cleared in finally, so it is also cleared after that early return or after
        /// an exception.
        /// </summary>
        public void ApplyTransformation()
        {
            try
            {
                IsRunning = true;
                var zoom = _cropAdorner.Zoom;
                int x = MathHelper.Round(_cropAdorner.X / zoom);
                int y = MathHelper.Round(_cropAdorner.Y / zoom);
                int width = MathHelper.Round(_cropAdorner.Width / zoom);
                int height = MathHelper.Round(_cropAdorner.Height / zoom);

                if(width <= 0 || height <= 0)
                {
                    OnFail();
                    return;
                }
                
                // The old after-photo and the application bitmap are passed to GCHelper.Collect
                // before the cropped bitmap replaces them.
                GCHelper.Collect(View.CurrentAfterPhoto);
                GCHelper.Collect(CydemexApplication.Instance.Bitmap);
                
                // The crop reads from the preview's source, not from the application bitmap, which
                // was handed to GCHelper just above.
                var source = new WriteableBitmap(View.PreviewImage.Source as WriteableBitmap);
                CydemexApplication.Instance.Bitmap = BitmapOps.Crop(source, x, y, width, height);
                View.CurrentAfterPhoto = CydemexApplication.Instance.Bitmap;
                CydemexApplication.Instance.BitmapModified = true;
                
                GCHelper.Collect(source);
                OnSuccess();
                AnalyticsHelper.Instance.Track("Image", "Crop");
            }
            catch(Exception exc)
            {
                // An exception is logged to analytics with its formatted message and then reported
                // as Fail; it is not rethrown.
                AnalyticsHelper.Instance.Track("Bug", "Crop", Utils.FormatExceptionMessage(exc));
                OnFail();
            }
            finally
            {
                IsRunning = false;
            }
        }

        public event EventHandler Success;

        protected void OnSuccess()
        {
            if (Success != null)
            {
                Success(this, new EventArgs());
            }
        }

        public event EventHandler Fail;

        protected void OnFail()
        {
            if (Fail != null)
            {
                Fail(this, new EventArgs());
            }
        }
        #endregion

        /// <summary>
        /// An empty virtual hook that the constructor calls.
        /// </summary>
        public virtual void ReconfigureApplicationBar()
        {

        }
    }

}
