/*
 * Drives the watercolor preview through three sliders for border width, smoothness and saturation.
 * Initialize builds a ConfigurationPanel, registers the sliders with their keys and adds it to the
 * view; Release removes it. Each slider change updates one property, chosen by index, and
 * refreshes the preview. GetCydemexEffect copies the three current values into a new Watercolor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Presenters
{
	public class WatercolorTransformationPresenter : BaseEffectTransformationPresenter
	{
		#region const

		/// <summary>
		/// These indices must follow the order of the AddConfiguration calls in Initialize, because
		/// the update handler picks the property by index alone.
		/// </summary>
		private const int BorderWidthIndex = 0;
		private const int SmoothnessIndex = 1;
		private const int SaturationIndex = 2;

		#endregion

		#region Properties
		private double BorderWidth { get; set; }

		private double Smoothness { get; set; }

		private double Saturation { get; set; }

		private ConfigurationPanel ConfigurationPanel { get; set; }
		
		#endregion

		#region Constructor

		public WatercolorTransformationPresenter( ITransformationView view )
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

            ConfigurationPanel.AddConfiguration(Strings.WatercolorBorderWidthParam, Watercolor.BorderWidthConfiguration, "WatercolorBorderWidthConfigurationKey");
			ConfigurationPanel.AddConfiguration( Strings.WatercolorSmoothnessParam, Watercolor.SmoothnessConfiguration, "WatercolorSmoothnessConfigurationKey" );
			ConfigurationPanel.AddConfiguration( Strings.WatercolorSaturationParam, Watercolor.SaturationConfiguration, "WatercolorSaturationConfigurationKey" );

			View.ConfigurationPanel.Children.Add( ConfigurationPanel );
		}

		public override void Release()
		{
			base.Release();

			View.ConfigurationPanel.Children.Remove( ConfigurationPanel );
		}

		protected override BaseEffect GetCydemexEffect()
		{
			return new Watercolor
			{
				BorderWidth = BorderWidth,
				Smoothness = Smoothness,
				Saturation = Saturation
			};
		}

		public override void Reset()
		{
			ConfigurationPanel.Reset();
		}
		
		#endregion

		#region Event Handlers

		private void ConfigurationPanel_ConfigurationUpdated( object sender, ConfigurationUpdatedEventArgs e )
		{
			switch( e.Index )
			{
				case BorderWidthIndex:
					BorderWidth = Convert.ToDouble( e.NewValue );
					break;

				case SmoothnessIndex:
					Smoothness = Convert.ToDouble( e.NewValue );
					break;

				case SaturationIndex:
					Saturation = Convert.ToDouble( e.NewValue );
					break;

				default:
					// An unknown index throws before the preview is refreshed.
					throw new InvalidOperationException();
			}

			UpdatePreview();
		}

		#endregion
	}
}
