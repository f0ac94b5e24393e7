using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// Presenter for the flip transformation: a sideways swipe mirrors the preview left to right,
    /// an upward or downward swipe mirrors it top to bottom.
    /// </summary>
    public class FlipTransformationPresenter : GesturedTransformationPresenter
    {
        #region Private Enums
        private enum FlipType
        {
            /// <summary>
            /// A tap, with no movement, leaves the preview untouched.
            /// </summary>
            None = 0,
            Horizontal,
            Vertical,
        }
        #endregion
        #region Private Properties
        private FlipType Flip
        {
            get;
            set;
        }
        private Point _startPoint = new Point();
        #endregion
        #region Constructors
        public FlipTransformationPresenter( ITransformationView view )
            : base( view )
        {
        }
        #endregion
        #region Presenter
        public override void Initialize()
        {
            CydemexApplication.Instance.UserHistorySteps.Add( "Flip" );
            // Flipping is driven only by swipes, so the slider area is hidden.
            View.ConfigurationPanel.Visibility = System.Windows.Visibility.Collapsed;
            Flip = FlipType.None;
            base.Initialize();
        }
        /// <summary>
        /// Flips a copy of the image currently shown, so each swipe adds to the previous ones.
        /// </summary>
        public override void UpdatePreview()
        {
            if ( Flip == FlipType.None )
                return;

            WriteableBitmap source = new WriteableBitmap( View.PreviewImage.Source as WriteableBitmap );
            View.PreviewImage.Source = BitmapOps.Flip( source, Flip == FlipType.Horizontal, Flip == FlipType.Vertical );
            GCHelper.Collect( source );
            View.PreviewImage.UpdateLayout();
        }
        protected override void OnGestureListenerDragStarted( DragStartedGestureEventArgs e )
        {
            _startPoint = e.GetPosition( View.TransformationGrid );
        }
        protected override void OnGestureListenerDragCompleted( DragCompletedGestureEventArgs e )
        {
            View.HideHelp();

            Point endPoint = e.GetPosition( View.TransformationGrid );
            double dx = Math.Abs( endPoint.X - _startPoint.X );
            double dy = Math.Abs( endPoint.Y - _startPoint.Y );

            // The larger of the two movements gives the axis; equal movements flip nothing.
            Flip = dx > dy ? FlipType.Horizontal : dy > dx ? FlipType.Vertical : FlipType.None;
            UpdatePreview();
        }
        public override void ApplyTransformation()
        {
            base.ApplyTransformation();
            AnalyticsHelper.Instance.Track( "Image", "Flip" );
        }
        #endregion
    }
}
