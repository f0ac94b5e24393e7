/*
 * Drives the tilt-shift preview: three sliders set radius, blur and saturation, and touching the
 * preview sets the vertical center. Initialize builds the ConfigurationPanel and hooks the
 * preview's mouse events, and Release undoes both, so the two are called as a pair. Slider changes
 * are held in properties. GetCydemexEffect packs the current values into a new TiltShift each time
 * it is called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Presenters
{
	public class TiltShiftTransformationPresenter : BaseEffectTransformationPresenter
	{
		#region const

		/// <summary>
		/// Indices reported by ConfigurationUpdated, in the order Initialize adds the three
		/// configurations. Keep both in step, or a value lands in the wrong property.
		/// </summary>
		private const int RadiusIndex = 0;
		private const int BlurIndex = 1;
		private const int SaturationIndex = 2;

		#endregion

		#region Properties

		private double Radius { get; set; }

		private double Blur { get; set; }

		private double Saturation { get; set; }

		/// <summary>
		/// There is no backing field: every read and write goes through Settings.Current under this
		/// key, with the configuration default passed for reads.
		/// </summary>
		private double CenterY
		{
			get { return Settings.Current.GetValue<double>("TiltShiftCenterYConfigurationKey", TiltShift.CenterYConfiguration.DefaultValue); }
			set { Settings.Current.SetValue("TiltShiftCenterYConfigurationKey", value); }
		}

		private ConfigurationPanel ConfigurationPanel { get; set; }

		#endregion

		#region Constructor

		public TiltShiftTransformationPresenter( ITransformationView view )
			: base( view )
		{
			IntervalBetweenUpdates = 10;
		}

		#endregion

		#region Public methods

		public override void Initialize()
		{
			base.Initialize();

			ConfigurationPanel = new ConfigurationPanel();
			ConfigurationPanel.Margin = new Thickness( 20, 0, 20, 10 );
			ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;

			ConfigurationPanel.AddConfiguration( Strings.TiltShiftRadiusParam, TiltShift.RadiusConfiguration, "TiltShiftRadiusConfigurationKey" );
			ConfigurationPanel.AddConfiguration( Strings.TiltShiftBlurParam, TiltShift.BlurConfiguration, "TiltShiftBlurConfigurationKey" );
			ConfigurationPanel.AddConfiguration( Strings.TiltShiftSaturationParam, TiltShift.SaturationConfiguration, "TiltShiftSaturationConfigurationKey" );

			View.ConfigurationPanel.Children.Add( ConfigurationPanel );

			// Hit testing is enabled so the preview receives touches; Release turns it off again.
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

			View.ConfigurationPanel.Children.Remove( ConfigurationPanel );
		}

		protected override BaseEffect GetCydemexEffect()
		{
			return new TiltShift
			{
				CenterY = CenterY,
				Radius = Radius,
				Blur = Blur,
				Saturation = Saturation
			};
		}

		public override void Reset()
		{
			// CenterY is not one of the panel's configurations, so it is reset here by hand and
			// the preview is refreshed after the panel reset.
			CenterY = TiltShift.CenterYConfiguration.DefaultValue;
			ConfigurationPanel.Reset();
			UpdatePreview();
		}

		#endregion

		#region Private methods

		private void UpdateCenterYParameter( MouseEventArgs e )
		{
			double dx;
			double dy;
			// Only the vertical distance is kept, since the effect takes CenterY alone; dx is
			// discarded.
			GestureUtils.GetRelativeDistanceFromTopLeft( e.GetPosition( View.PreviewImage ), View.PreviewImage, out dx, out dy );

			CenterY = dy;
		}

		#endregion
		
		#region Event Handlers

		/// <summary>
		/// Dragging updates CenterY continuously without redrawing; the preview refreshes once, on
		/// release.
		/// </summary>
		private void PreviewImage_MouseMove( object sender, MouseEventArgs e )
		{
			UpdateCenterYParameter( e );
		}

		private void PreviewImage_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			View.HideHelp();
			UpdateCenterYParameter( e );
		}

		private void PreviewImage_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
		{
			UpdatePreview();
		}

		private void ConfigurationPanel_ConfigurationUpdated( object sender, ConfigurationUpdatedEventArgs e )
		{
			switch( e.Index )
			{
				case RadiusIndex:
					Radius = Convert.ToDouble( e.NewValue );
					break;

				case BlurIndex:
					Blur = Convert.ToDouble( e.NewValue );
					break;

				case SaturationIndex:
					Saturation = Convert.ToDouble( e.NewValue );
					break;

				default:
					// Any index not registered in Initialize throws before the preview is
					// refreshed.
					throw new InvalidOperationException();
			}

			UpdatePreview();
		}
		
		#endregion
	}
}
