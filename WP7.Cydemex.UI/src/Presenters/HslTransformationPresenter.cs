/*
 * Lets the user adjust hue, saturation and lightness and toggle colorize for an HSL effect,
 * refreshing the preview on each change. Initialize builds a ConfigurationPanel with four entries
 * and places it in the view. The handler maps the update index to one of the four properties and
 * then calls UpdatePreview, which gets a new Hsl from GetCydemexEffect. Reset hands the reset to
 * the panel, and Release removes the panel from the view.
 */
using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using System.Windows;

namespace WP7.Cydemex.UI.Presenters
{
    public class HslTransformationPresenter : BaseEffectTransformationPresenter
    {
        private const int HueIndex = 0;
        private const int SaturationIndex = 1;
        private const int LightnessIndex = 2;
        /// <summary>
        /// ColorizeIndex matches the fourth entry added in Initialize, after the three numeric
        /// ones.
        /// </summary>
        private const int ColorizeIndex = 3;

        private double Hue { get; set; }

        private double Saturation { get; set; }

        private double Lightness { get; set; }

        /// <summary>
        /// Colorize is false and the three numbers are 0 until the panel reports values.
        /// </summary>
        private bool Colorize { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public HslTransformationPresenter(ITransformationView view)
            : base(view)
        {
            IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            ConfigurationPanel.AddConfiguration(Strings.HslHueParam, Hsl.HueConfiguration, "HslHueConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.HslSaturationParam, Hsl.SaturationConfiguration, "HslSaturationConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.HslLightnessParam, Hsl.LightnessConfiguration, "HslLightnessConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.HslColorizeParam, Hsl.ColorizeConfiguration, "HslColorizeConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new Hsl { Hue = Hue, Saturation = Saturation, Lightness = Lightness, Colorize = Colorize };
        }

        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case HueIndex:
                    Hue = Convert.ToDouble(e.NewValue);
                    break;
                case SaturationIndex:
                    Saturation = Convert.ToDouble(e.NewValue);
                    break;
                case LightnessIndex:
                    Lightness = Convert.ToDouble(e.NewValue);
                    break;
                case ColorizeIndex:
                    // Convert.ToBoolean accepts a boxed bool, a number (nonzero is true) or the
                    // strings "True" and "False"; a null value gives false.
                    Colorize = Convert.ToBoolean(e.NewValue);
                    break;
                default:
                    // A fifth entry added to the panel without a new case here would throw on its
                    // first update.
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
