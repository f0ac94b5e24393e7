/*
 * Drives the zoom-blur preview: one slider sets the blur amount, and touching the preview sets the
 * zoom center. Initialize builds the panel and hooks the preview's touch events, and Release
 * unhooks them and removes the panel. The center is kept in Settings.Current rather than in a
 * field. GetCydemexEffect builds a new ZoomBlur from the current center and amount.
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
	public class ZoomBlurTransformationPresenter : BaseEffectTransformationPresenter
	{
		#region const

		private const int AmountIndex = 0;

		#endregion

		#region Properties

		private double Amount { get; set; }

		/// <summary>
		/// Each read and write goes through Settings.Current under this key, with the configuration
		/// default passed for reads.
		/// </summary>
		private Point Center
		{
			get { return Settings.Current.GetValue<Point>("ZoomBlurCenterConfigurationKey", ZoomBlur.CenterConfiguration.DefaultValue); }
			set { Settings.Current.SetValue("ZoomBlurCenterConfigurationKey", value); }
		}

		private ConfigurationPanel ConfigurationPanel { get; set; }

		#endregion

		#region Constructor

		public ZoomBlurTransformationPresenter( ITransformationView view )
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

			ConfigurationPanel.AddConfiguration( Strings.ZoomBlurAmountParam, ZoomBlur.AmountConfiguration, "ZoomBlurAmountConfigurationKey" );

			View.ConfigurationPanel.Children.Add( ConfigurationPanel );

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
			return new ZoomBlur
			{
				Center = Center,
				Amount = Amount
			};
		}

		public override void Reset()
		{
			// Center has no slider in the panel, so it is reset here separately and followed by an
			// explicit preview refresh.
			Center = ZoomBlur.CenterConfiguration.DefaultValue;
			ConfigurationPanel.Reset();
			UpdatePreview();
		}

		#endregion

		#region Private methods

		private void UpdateCenterParameter( MouseEventArgs e )
		{
			double dx;
			double dy;
			// The offset from the image center is halved on both axes and Y changes sign. For dx
			// 0.4 and dy 0.6, the stored center is (0.2, -0.3).
			GestureUtils.GetRelativeDistanceFromCenter( e.GetPosition( View.PreviewImage ), View.PreviewImage, out dx, out dy );

			Center = new Point( dx / 2, -dy / 2 );
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Moves only update Center; the effect is redrawn once, when the finger lifts.
		/// </summary>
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

		private void ConfigurationPanel_ConfigurationUpdated( object sender, ConfigurationUpdatedEventArgs e )
		{
			switch( e.Index )
			{
				case AmountIndex:
					Amount = Convert.ToDouble( e.NewValue );
					break;

				default:
					throw new InvalidOperationException();
			}

			UpdatePreview();
		}
		
		#endregion
	}
}
