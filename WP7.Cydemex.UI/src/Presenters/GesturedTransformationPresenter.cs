/*
 * Serves as the base presenter for image edits driven by touch. It keeps a working bitmap, shows
 * it in the view's preview image, and routes mouse and gesture events from the view to empty
 * protected hooks that subclasses override. Initialize loads a clone of the application bitmap and
 * subscribes to those events. Release removes the same subscriptions and hands the working bitmap
 * to GCHelper.Collect, so the two calls must be paired. ApplyTransformation copies whatever the
 * preview shows into CydemexApplication.Instance.Bitmap and reports the result through the Success
 * or Fail event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Presenters
{
    public class GesturedTransformationPresenter : ITransformationPresenter
    {
        public GesturedTransformationPresenter(ITransformationView view)
        {
            this.View = view;
            this.IsRunning = false;
            this.StaticBitmap = null;
            // ReconfigureApplicationBar is virtual and runs here, inside the base constructor. A
            // subclass override therefore executes before the subclass's own constructor body and
            // must not rely on anything that body sets.
            ReconfigureApplicationBar();
        }

        ~GesturedTransformationPresenter()
        {
            try
            {
                // Any exception from Release is discarded, so a failing Release never escapes from
                // the finalizer.
                this.Release();
            }
            catch
            {
            }
        }

        private void TransformationGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {                  
            // Each handler in this and the following groups only forwards its arguments to the
            // matching protected hook. This lets the subscriptions be added and removed by method
            // reference, while subclasses override just the hooks they need.
            this.OnGestureListenerTouch(e);
        }

        private void TransformationGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {            
            this.OnGestureListenerReleaseTouch(e);
        }

        private void TransformationGrid_MouseMove(object sender, MouseEventArgs e)
        {           
            this.OnGestureListenerSlide(e);
        }

        #region Gestures handling
        private void GestureListener_DragStarted(object sender, Microsoft.Phone.Controls.DragStartedGestureEventArgs e)
        {      
            this.OnGestureListenerDragStarted(e);      
        }

        private void GestureListener_DragDelta(object sender, Microsoft.Phone.Controls.DragDeltaGestureEventArgs e)
        {         
            this.OnGestureListenerDragDelta(e);
        }

        private void GestureListener_DragCompleted(object sender, Microsoft.Phone.Controls.DragCompletedGestureEventArgs e)
        {       
            this.OnGestureListenerDragCompleted(e);
        }

        private void GestureListener_PinchStarted(object sender, Microsoft.Phone.Controls.PinchStartedGestureEventArgs e)
        {
            this.OnGestureListenerPinchStarted(e);
        }

        private void GestureListener_PinchDelta(object sender, Microsoft.Phone.Controls.PinchGestureEventArgs e)
        {
            this.OnGestureListenerPinchDelta(e);
        }

        private void GestureListener_PinchCompleted(object sender, Microsoft.Phone.Controls.PinchGestureEventArgs e)
        {
            this.OnGestureListenerPinchCompleted(e);
        }

        private void GestureListener_Flick(object sender, Microsoft.Phone.Controls.FlickGestureEventArgs e)
        {    
            this.OnGestureListenerFlick(e); 
        }

        private void GestureListener_Hold(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            this.OnGestureListenerHold(e);  
        }

        private void GestureListener_DoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            this.OnGestureListenerDoubleTap(e);     
        }

        private void GestureListener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {       
            this.OnGestureListenerTap(e);
        }

        #endregion

        /// <summary>
        /// Every hook is empty by default, so input a subclass does not override is ignored.
        /// </summary>
        protected virtual void OnGestureListenerTouch(MouseButtonEventArgs e) { }
        protected virtual void OnGestureListenerReleaseTouch(MouseButtonEventArgs e) { }
        protected virtual void OnGestureListenerSlide(MouseEventArgs e) { }
        protected virtual void OnGestureListenerTap(Microsoft.Phone.Controls.GestureEventArgs e) { }
        protected virtual void OnGestureListenerDoubleTap(Microsoft.Phone.Controls.GestureEventArgs e) { }
        protected virtual void OnGestureListenerHold(Microsoft.Phone.Controls.GestureEventArgs e) { }
        protected virtual void OnGestureListenerFlick(Microsoft.Phone.Controls.FlickGestureEventArgs e) { }
        protected virtual void OnGestureListenerDragStarted(Microsoft.Phone.Controls.DragStartedGestureEventArgs e) { }
        protected virtual void OnGestureListenerDragDelta(Microsoft.Phone.Controls.DragDeltaGestureEventArgs e) { }
        protected virtual void OnGestureListenerDragCompleted(Microsoft.Phone.Controls.DragCompletedGestureEventArgs e) { }
        protected virtual void OnGestureListenerPinchStarted(Microsoft.Phone.Controls.PinchStartedGestureEventArgs e) { }
        protected virtual void OnGestureListenerPinchDelta(Microsoft.Phone.Controls.PinchGestureEventArgs e) { }
        protected virtual void OnGestureListenerPinchCompleted(Microsoft.Phone.Controls.PinchGestureEventArgs e) { }

        #region Properties
        public ITransformationView View { get; set; }
        /// <summary>
        /// This is the working bitmap. SetSource replaces it, Reset clones it for display, and
        /// Release passes it to GCHelper.Collect.
        /// </summary>
        protected WriteableBitmap StaticBitmap { get; set; }

        /// <summary>
        /// Set only while ApplyTransformation runs, and cleared in its finally block even when the
        /// commit fails.
        /// </summary>
        public bool IsRunning { get; protected set; }
        #endregion

        #region Operations
        /// <summary>
        /// Loads a clone of the application bitmap through the virtual SetSource before wiring
        /// input. Release removes every subscription made here. Calling Initialize twice without
        /// Release in between would deliver each event twice.
        /// </summary>
        public virtual void Initialize()
        {
            SetSource(CydemexApplication.Instance.Bitmap.Clone());

            this.View.TransformationGrid.MouseLeftButtonDown += TransformationGrid_MouseLeftButtonDown;
            this.View.TransformationGrid.MouseLeftButtonUp += TransformationGrid_MouseLeftButtonUp;
            this.View.TransformationGrid.MouseMove += TransformationGrid_MouseMove;

            View.GestureListener.Tap += GestureListener_Tap;
            View.GestureListener.DoubleTap += GestureListener_DoubleTap;
            View.GestureListener.Hold += GestureListener_Hold;
            View.GestureListener.Flick += GestureListener_Flick;
            View.GestureListener.DragStarted += GestureListener_DragStarted;
            View.GestureListener.DragDelta += GestureListener_DragDelta;
            View.GestureListener.DragCompleted += GestureListener_DragCompleted;
            View.GestureListener.PinchStarted += GestureListener_PinchStarted;
            View.GestureListener.PinchDelta += GestureListener_PinchDelta;
            View.GestureListener.PinchCompleted += GestureListener_PinchCompleted;
        }

        public virtual void Reset()
        {
            // Shows a fresh clone of StaticBitmap, which stays untouched as the base the preview
            // is rebuilt from.
            View.PreviewImage.Source = StaticBitmap.Clone();
        }

        public virtual void SetSource(WriteableBitmap source)
        {
            // The old working bitmap is passed to GCHelper.Collect only when one exists. The first
            // call after construction finds null and skips this step.
            if (StaticBitmap != null)
                GCHelper.Collect(StaticBitmap);

            StaticBitmap = source;
            View.PreviewImage.Source = source;
            // UpdatePreview is empty here; subclasses override it to recompute the preview from
            // the new source.
            UpdatePreview();
        }

        public virtual void UpdatePreview() { }
        #endregion

        public event EventHandler Success;
        /// <summary>
        /// OnSuccess and OnFail raise their event with the presenter as sender and empty EventArgs,
        /// and do nothing when there are no subscribers.
        /// </summary>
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

        /// <summary>
        /// Commits the current preview as the application's bitmap. If any step below throws, Fail
        /// is raised instead of Success, and IsRunning is reset in finally either way.
        /// </summary>
        public virtual void ApplyTransformation()
        {
            try
            {
                this.IsRunning = true;

                GCHelper.Collect(View.CurrentAfterPhoto);
                GCHelper.Collect(CydemexApplication.Instance.Bitmap);

                // The preview image's bitmap becomes both the new application bitmap and the
                // view's after photo. BitmapModified records that the stored image has changed.
                CydemexApplication.Instance.Bitmap = new WriteableBitmap(View.PreviewImage.Source as WriteableBitmap);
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
        }

        /// <summary>
        /// Undoes Initialize by removing exactly the handlers it added. It then passes StaticBitmap
        /// to GCHelper.Collect and clears the view's preview image.
        /// </summary>
        public virtual void Release()
        {
            this.View.TransformationGrid.MouseLeftButtonDown -= TransformationGrid_MouseLeftButtonDown;
            this.View.TransformationGrid.MouseLeftButtonUp -= TransformationGrid_MouseLeftButtonUp;
            this.View.TransformationGrid.MouseMove -= TransformationGrid_MouseMove;

            View.GestureListener.Tap -= GestureListener_Tap;
            View.GestureListener.DoubleTap -= GestureListener_DoubleTap;
            View.GestureListener.Hold -= GestureListener_Hold;
            View.GestureListener.Flick -= GestureListener_Flick;
            View.GestureListener.DragStarted -= GestureListener_DragStarted;
            View.GestureListener.DragDelta -= GestureListener_DragDelta;
            View.GestureListener.DragCompleted -= GestureListener_DragCompleted;
            View.GestureListener.PinchStarted -= GestureListener_PinchStarted;
            View.GestureListener.PinchDelta -= GestureListener_PinchDelta;
            View.GestureListener.PinchCompleted -= GestureListener_PinchCompleted;

            GCHelper.Collect(StaticBitmap);
            View.PreviewImage.Source = null;
        }

        /// <summary>
        /// Empty hook, called once from the constructor. Subclasses override it to enable or
        /// disable application bar items.
        /// </summary>
        public virtual void ReconfigureApplicationBar(){}
    }
}
