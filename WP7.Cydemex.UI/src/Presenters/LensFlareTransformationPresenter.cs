/*
 * Lets the user place the flare by touching the preview and keeps the chosen point in
 * Settings.Current. Initialize makes the preview hit-testable and attaches three mouse handlers
 * after the base set-up, and Release reverses both. Pressing and dragging store a new centre, and
 * only lifting the finger redraws.
 */
using System.Windows;
using System.Windows.Input;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Presenters
{
	/// <summary>
	/// Presenter for the lens flare screen. The flare's centre, its only setting, comes from
	/// touches on the preview, as in the zoom-blur screen.
	/// </summary>
	public class LensFlareTransformationPresenter : BaseEffectTransformationPresenter
	{
		private Point Center
		{
			// Reads and writes go straight to Settings.Current under one key, with the effect's
			// default passed as the fallback, so the handlers, Reset and GetCydemexEffect all see
			// the same value.
			get { return Settings.Current.GetValue<Point>("LensFlareCenterConfigurationKey", LensFlare.CenterConfiguration.DefaultValue); }
			set { Settings.Current.SetValue("LensFlareCenterConfigurationKey", value); }
		}

		public LensFlareTransformationPresenter( ITransformationView view )
			: base( view )
		{
			IntervalBetweenUpdates = 10;
		}

		public override void Initialize()
		{
			base.Initialize();

			View.PreviewImage.IsHitTestVisible = true;
			View.PreviewImage.MouseLeftButtonDown += PreviewImage_MouseLeftButtonDown;
			View.PreviewImage.MouseMove += PreviewImage_MouseMove;
			View.PreviewImage.MouseLeftButtonUp += PreviewImage_MouseLeftButtonUp;
		}

		public override void Release()
		{
			base.Release();

			View.PreviewImage.IsHitTestVisible = false;
			View.PreviewImage.MouseLeftButtonDown -= PreviewImage_MouseLeftButtonDown;
			View.PreviewImage.MouseMove -= PreviewImage_MouseMove;
			View.PreviewImage.MouseLeftButtonUp -= PreviewImage_MouseLeftButtonUp;
		}

		protected override BaseEffect GetCydemexEffect()
		{
			return new LensFlare { Center = Center };
		}

		public override void Reset()
		{
			Center = LensFlare.CenterConfiguration.DefaultValue;
			UpdatePreview();
		}

		private void UpdateCenterParameter( MouseEventArgs e )
		{
			double dx;
			double dy;
			GestureUtils.GetRelativeDistanceFromCenter( e.GetPosition( View.PreviewImage ), View.PreviewImage, out dx, out dy );

			// The offset from the preview's middle is halved and its vertical sign flipped: dx 0.4
			// and dy -0.6 store the centre (0.2, 0.3).
			Center = new Point( dx / 2, -dy / 2 );
		}

		private void PreviewImage_MouseMove( object sender, MouseEventArgs e )
		{
			UpdateCenterParameter( e );
		}

		private void PreviewImage_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			View.HideHelp();
			UpdateCenterParameter( e );
		}

		private void PreviewImage_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
		{
			UpdatePreview();
		}
	}
}
