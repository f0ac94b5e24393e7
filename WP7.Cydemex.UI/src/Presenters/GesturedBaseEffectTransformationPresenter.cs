using System.Windows.Input;
using Microsoft.Phone.Controls;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// Indica el presentador del efecto de transformación "GesturedBaseEffect"
    /// </summary>
    public abstract class GesturedBaseEffectTransformationPresenter : BaseEffectTransformationPresenter
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="view"></param>
        public GesturedBaseEffectTransformationPresenter( ITransformationView view ) : base( view )
        {
        }
        /// <summary>
        /// Destructor
        /// </summary>
        ~GesturedBaseEffectTransformationPresenter()
        {
            // Finalizers run on the finalizer thread, where touching UI objects or an already
            // released view can throw; the exception is swallowed because a finalizer must not let
            // it escape.
            try
            {
                // Release detaches the gesture handlers, so a presenter that was never released
                // explicitly stops receiving gestures.
                Release();
            }
            catch 
            {
                // Si el objeto ya se liberó, no sucede nada....
            }
        }
        #endregion
        #region Event Listener Handlers
        /// <summary>
        /// Ataja el evento MouseLeftButtonDown del TransformationGrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TransformationGrid_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            // Raw mouse events from the grid are forwarded alongside toolkit gestures, so
            // subclasses can follow touch position before a gesture is recognised.
            OnGestureListenerTouch( e );
        }
        /// <summary>
        /// Ataja el evento MouseLeftButtonUp del TransformationGrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TransformationGrid_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            OnGestureListenerReleaseTouch( e );
        }
        /// <summary>
        /// Ataja el evento MouseMove del TransformationGrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TransformationGrid_MouseMove( object sender, MouseEventArgs e )
        {
            OnGestureListenerSlide( e );
        }
        /// <summary>
        /// Ataja el evento DragStarted del GestureListener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_DragStarted( object sender, DragStartedGestureEventArgs e )
        {
            // Each private handler forwards to a protected virtual method, so subclasses override
            // only the gestures they need, while subscription stays in this class.
            OnGestureListenerDragStarted( e );
        }
        /// <summary>
        /// Ataja el evento DragDelta del GestureListener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_DragDelta( object sender, DragDeltaGestureEventArgs e )
        {
            OnGestureListenerDragDelta( e );
        }
        /// <summary>
        /// Ataja el evento DragCompleted del GestureListener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_DragCompleted( object sender, DragCompletedGestureEventArgs e )
        {
            OnGestureListenerDragCompleted( e );
        }
        /// <summary>
        /// Ataja el evento PinchStarted del GestureListener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_PinchStarted( object sender, PinchStartedGestureEventArgs e )
        {
            OnGestureListenerPinchStarted( e );
        }
        /// <summary>
        /// Ataja el evento PinchDelta del GestureListener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_PinchDelta( object sender, PinchGestureEventArgs e )
        {
            OnGestureListenerPinchDelta( e );
        }
        /// <summary>
        /// Ataja el evento PinchCompleted del GestureListener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_PinchCompleted( object sender, PinchGestureEventArgs e )
        {
            OnGestureListenerPinchCompleted( e );
        }
        /// <summary>
        /// Ataja el evento Flick del GestureListener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_Flick( object sender, FlickGestureEventArgs e )
        {
            OnGestureListenerFlick( e );
        }
        /// <summary>
        /// Ataja el evento Hold del GestureListener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_Hold( object sender, GestureEventArgs e )
        {
            OnGestureListenerHold( e );
        }
        /// <summary>
        /// Ataja el evento DoubleTap del GestureListener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_DoubleTap( object sender, GestureEventArgs e )
        {
            OnGestureListenerDoubleTap( e );
        }
        /// <summary>
        /// Ataja el evento Tap del GestureListener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_Tap( object sender, GestureEventArgs e )
        {
            OnGestureListenerTap( e );
        }
        /// <summary>
        /// Ataja el evento MouseLeftButtonDown del TransformationGrid
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGestureListenerTouch( MouseButtonEventArgs e )
        {
        }
        /// <summary>
        /// Ataja el evento MouseLeftButtonUp del TransformationGrid
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGestureListenerReleaseTouch( MouseButtonEventArgs e )
        {
        }
        /// <summary>
        /// Ataja el evento MouseMove del TransformationGrid
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGestureListenerSlide( MouseEventArgs e )
        {
        }
        /// <summary>
        /// Ataja el evento Tap del GestureListener
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGestureListenerTap( GestureEventArgs e )
        {
        }
        /// <summary>
        /// Ataja el evento DoubleTap del GestureListener
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGestureListenerDoubleTap( GestureEventArgs e )
        {
        }
        /// <summary>
        /// Ataja el evento Hold del GestureListener
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGestureListenerHold( GestureEventArgs e )
        {
        }
        /// <summary>
        /// Ataja el evento Flick del GestureListener
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGestureListenerFlick( FlickGestureEventArgs e )
        {
        }
        /// <summary>
        /// Ataja el evento DragStarted del GestureListener
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGestureListenerDragStarted( DragStartedGestureEventArgs e )
        {
        }
        /// <summary>
        /// Ataja el evento DragDelta del GestureListener
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGestureListenerDragDelta( DragDeltaGestureEventArgs e )
        {
        }
        /// <summary>
        /// Ataja el evento DragCompleted del GestureListener
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGestureListenerDragCompleted( DragCompletedGestureEventArgs e )
        {
        }
        /// <summary>
        /// Ataja el evento PinchStarted del GestureListener
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGestureListenerPinchStarted( PinchStartedGestureEventArgs e )
        {
        }
        /// <summary>
        /// Ataja el evento PinchDelta del GestureListener
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGestureListenerPinchDelta( PinchGestureEventArgs e )
        {
        }
        /// <summary>
        /// Ataja el evento PinchCompleted del GestureListener
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGestureListenerPinchCompleted( PinchGestureEventArgs e )
        {
        }
        #endregion
        #region Preset handlers
        /// <summary>
        /// Inicializa el presentador
        /// </summary>
        public override void Initialize()
        {
            // Handlers are attached after base.Initialize, so the view is already set up by the
            // base class before any gesture can arrive.
            base.Initialize();
            // Every += here must have a matching -= in Release, otherwise the view keeps this
            // presenter alive and a later presenter would receive gestures twice.
            View.TransformationGrid.MouseLeftButtonDown += TransformationGrid_MouseLeftButtonDown;
            View.TransformationGrid.MouseLeftButtonUp += TransformationGrid_MouseLeftButtonUp;
            View.TransformationGrid.MouseMove += TransformationGrid_MouseMove;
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
        /// <summary>
        /// Libera el presentador
        /// </summary>
        public override void Release()
        {
            // Handlers are detached before base.Release, so no gesture reaches a presenter whose
            // base state is already released.
            View.TransformationGrid.MouseLeftButtonDown -= TransformationGrid_MouseLeftButtonDown;
            View.TransformationGrid.MouseLeftButtonUp -= TransformationGrid_MouseLeftButtonUp;
            View.TransformationGrid.MouseMove -= TransformationGrid_MouseMove;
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

            // Calling Release twice only repeats -= on handlers that are already gone, which has
            // no effect on the events; a second call otherwise depends on what base.Release does.
            base.Release();
        }
        #endregion
    }
}
