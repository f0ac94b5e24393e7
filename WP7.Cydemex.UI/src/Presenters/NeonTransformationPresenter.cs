/*
 * Builds the settings panel for the neon effect and turns its updates into preview refreshes.
 * Initialize creates the panel, subscribes to it and registers intensity, border width and
 * smoothness in that order, so the panel's indexes 0 to 2 match the constants. Each update is
 * stored as a double before UpdatePreview runs. GetCydemexEffect then builds a fresh Neon from the
 * three stored values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using WP7.Cydemex.Controls;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.UI.Presenters
{
	/// <summary>
	/// Presenter for the neon effect; three sliders feed the values each new Neon effect is built
	/// from.
	/// </summary>
	public class NeonTransformationPresenter : BaseEffectTransformationPresenter
	{
		#region Constants

		/// <summary>
		/// These must match the order of the AddConfiguration calls in Initialize, because the
		/// panel reports each update by its index.
		/// </summary>
		private const int IntensityIndex = 0;
		private const int BorderWidthIndex = 1;
		private const int SmoothnessIndex = 2;

		#endregion

		#region Properties

		private double Intensity { get; set; }

		private double BorderWidth { get; set; }

		private double Smoothness { get; set; }

		private ConfigurationPanel ConfigurationPanel { get; set; }

		#endregion

		#region Constructor

		public NeonTransformationPresenter(ITransformationView view) :
			base(view)
		{
			this.IntervalBetweenUpdates = 10;
		}

		#endregion

		#region ITransformationPresenter members

		public override void Initialize()
		{
			base.Initialize();

			ConfigurationPanel = new ConfigurationPanel();
			ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
			ConfigurationPanel.ConfigurationUpdated += new EventHandler<ConfigurationUpdatedEventArgs>(ConfigurationPanel_ConfigurationUpdated);

			ConfigurationPanel.AddConfiguration(Strings.NeonIntensityParam, Neon.IntensityConfiguration, "NeonIntensityConfigurationKey");
			ConfigurationPanel.AddConfiguration(Strings.NeonBorderWidthParam, Neon.BorderWidthConfiguration, "NeonBorderWidthConfigurationKey");
		    ConfigurationPanel.AddConfiguration(Strings.NeonSmoothnessParam, Neon.SmoothnessConfiguration, "NeonSmoothnessConfigurationKey");

			View.ConfigurationPanel.Children.Add(ConfigurationPanel);
		}

		public override void Release()
		{
			base.Release();
			View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
		}

		protected override BaseEffect GetCydemexEffect()
		{
			// Until the panel reports a value, each property keeps its default of 0.
			return new Neon() { Intensity = this.Intensity, BorderWidth = this.BorderWidth, Smoothness = this.Smoothness }; 
		}

		public override void Reset()
		{
			ConfigurationPanel.Reset();
		}

		private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
		{
			switch (e.Index)
			{
				case IntensityIndex:
					Intensity = Convert.ToDouble(e.NewValue);
					break;
				case BorderWidthIndex:
					BorderWidth = Convert.ToDouble(e.NewValue);
					break;
                case SmoothnessIndex:
					Smoothness = Convert.ToDouble(e.NewValue);
					break;
				default:
					// An index with no case throws, so each new AddConfiguration call needs a
					// matching constant and case here.
					throw new InvalidOperationException();
			}

			// Runs only after a recognised index has stored its value, because an unknown index
			// throws before reaching it.
			UpdatePreview();
		}

		#endregion
	}
}
