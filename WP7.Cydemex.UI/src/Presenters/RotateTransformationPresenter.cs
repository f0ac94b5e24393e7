using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.Utils;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// Indica el presentador del efecto de transformación "Rotación"
    /// </summary>
    public class RotateTransformationPresenter : GesturedTransformationPresenter
    {
        #region Private Enums
        /// <summary>
        /// Indica el tipo de rotación
        /// </summary>
        private enum RotationType
        {
            /// <summary>
            /// None is the resting state, and a gesture that matches no quadrant pair leaves the
            /// preview untouched.
            /// </summary>
            None = 0,
            Clockwise,
            CounterClockwise,
            Rotate180,
        }
        #endregion
        #region Private Properties
        /// <summary>
        /// Obtiene o establece el tipo de rotación actualmente aplicada en el preview
        /// </summary>
        private RotationType Rotation
        {
            get;
            set;
        }
        /// <summary>
        /// Obtiene o establece el punto de inicio del evento drag
        /// </summary>
        private Point _startPoint = new Point();
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="view"></param>
        public RotateTransformationPresenter( ITransformationView view )
            : base( view )
        {
        }
        #endregion
        #region Presenter
        /// <summary>
        /// Initializes the presenter.
        /// </summary>
        public override void Initialize()
        {
            // Recorded before base.Initialize so the step appears in history even though rotation
            // has no sliders.
            CydemexApplication.Instance.UserHistorySteps.Add( "Rotate" );
            // Rotation is driven only by swipes, so the slider area is hidden.
            View.ConfigurationPanel.Visibility = System.Windows.Visibility.Collapsed;
            Rotation = RotationType.None;
            base.Initialize();
        }
        /// <summary>
        /// Actualiza la vista previa de la transformación
        /// </summary>
        public override void UpdatePreview()
        {
            // Rotation works on a copy of the image currently shown, so each swipe adds to the
            // previous rotation; two clockwise swipes give 180 degrees.
            WriteableBitmap source = new WriteableBitmap( View.PreviewImage.Source as WriteableBitmap );

            switch ( Rotation )
            {
                case RotationType.Clockwise:
                    View.PreviewImage.Source = BitmapOps.RotateBitmap90CW( source );
                    break;

                case RotationType.CounterClockwise:
                    View.PreviewImage.Source = BitmapOps.RotateBitmap90CCW( source );
                    break;

                case RotationType.Rotate180:
                    // Flipping on both axes is equal to a half turn, so no separate 180 degree
                    // routine is needed.
                    View.PreviewImage.Source = BitmapOps.Flip( source, true, true );
                    break;
            }
            // The copy is no longer needed once the rotated bitmap is shown; it is released right
            // away because the phone has little memory for large bitmaps.
            GCHelper.Collect( source );
            View.PreviewImage.UpdateLayout();
        }
        /// <summary>
        /// Ataja el evento DragStarted del GestureListener
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGestureListenerDragStarted( DragStartedGestureEventArgs e )
        {
            // Only the start point is stored; the end point comes from DragCompleted, and the drag
            // path in between is ignored.
            _startPoint = e.GetPosition( View.TransformationGrid );
        }
        /// <summary>
        /// Ataja el evento DragCompleted del GestureListener
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGestureListenerDragCompleted( DragCompletedGestureEventArgs e )
        {
            View.HideHelp();

            // Reset first so that a swipe within one quadrant, or one matching no pair, causes no
            // rotation.
            Rotation = RotationType.None;
            Point startPoint = _startPoint;
            Point endPoint = e.GetPosition( View.TransformationGrid );

            Quadrant startQuadrant = GestureUtils.DetectQuadrant( startPoint, View.TransformationGrid );
            Quadrant endQuadrant = GestureUtils.DetectQuadrant( endPoint, View.TransformationGrid );


            // Moving to the next quadrant clockwise (top-right, bottom-right, bottom-left, top-left
            // and back to top-right) counts as a quarter turn clockwise.
            if ( ( startQuadrant == Quadrant.PositiveXPositiveY && endQuadrant == Quadrant.PositiveXNegativeY ) ||
                ( startQuadrant == Quadrant.PositiveXNegativeY && endQuadrant == Quadrant.NegativeXNegativeY ) ||
                ( startQuadrant == Quadrant.NegativeXNegativeY && endQuadrant == Quadrant.NegativeXPositiveY ) ||
                ( startQuadrant == Quadrant.NegativeXPositiveY && endQuadrant == Quadrant.PositiveXPositiveY ) )
            {
                // Rotación clockwise
                Rotation = RotationType.Clockwise;
            }
            // The reverse order counts as a quarter turn counterclockwise.
            if ( ( startQuadrant == Quadrant.PositiveXPositiveY && endQuadrant == Quadrant.NegativeXPositiveY ) ||
                ( startQuadrant == Quadrant.NegativeXPositiveY && endQuadrant == Quadrant.NegativeXNegativeY ) ||
                ( startQuadrant == Quadrant.NegativeXNegativeY && endQuadrant == Quadrant.PositiveXNegativeY ) ||
                ( startQuadrant == Quadrant.PositiveXNegativeY && endQuadrant == Quadrant.PositiveXPositiveY ) )
            {
                // Rotación counterclockwise
                Rotation = RotationType.CounterClockwise;
            }

            // Moving to the diagonally opposite quadrant counts as a half turn. The three pair
            // sets never overlap, so at most one branch matches.
            if ( ( startQuadrant == Quadrant.PositiveXPositiveY && endQuadrant == Quadrant.NegativeXNegativeY ) ||
                ( startQuadrant == Quadrant.PositiveXNegativeY && endQuadrant == Quadrant.NegativeXPositiveY ) ||
                ( startQuadrant == Quadrant.NegativeXNegativeY && endQuadrant == Quadrant.PositiveXPositiveY ) ||
                ( startQuadrant == Quadrant.NegativeXPositiveY && endQuadrant == Quadrant.PositiveXNegativeY ) )
            {
                // Rotación 180
                Rotation = RotationType.Rotate180;
            }

            // The preview is only rebuilt when a rotation was recognised, so a plain tap does not
            // copy the bitmap.
            if ( Rotation != RotationType.None )
            {
                UpdatePreview();
            }
        }
        /// <summary>
        /// Aplica la transformación
        /// </summary>
        /// <returns></returns>
        public override void ApplyTransformation()
        {
            base.ApplyTransformation();
            AnalyticsHelper.Instance.Track( "Image", "Rotate" );
        }
        #endregion
    }
}
