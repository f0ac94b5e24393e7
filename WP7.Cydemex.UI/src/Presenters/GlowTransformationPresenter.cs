/*
 * Provides the glow effect's settings. After the base presenter initializes, it adds a
 * ConfigurationPanel with smoothness, brightness and contrast entries to the view. Each panel
 * update stores the changed value and calls UpdatePreview. GetCydemexEffect then turns the three
 * stored values into a Glow effect for the base class. Release removes the panel after the base
 * release has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WP7.Cydemex.UI.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.Controls;

namespace WP7.Cydemex.UI.Presenters
{
    public class GlowTransformationPresenter : BaseEffectTransformationPresenter
    {
        public GlowTransformationPresenter(ITransformationView view) 
            : base(view)
        {
            this.IntervalBetweenUpdates = 10;
        }

        /// <summary>
        /// These indices follow the order of the AddConfiguration calls in Initialize, which is how
        /// the update handler maps e.Index back to a property.
        /// </summary>
        const int SmoothnessIndex = 0;
        const int BrightnessIndex = 1;
        const int ContrastIndex = 2;

        private double Smoothness { get; set; }
        private double Brightness { get; set; }
        private double Contrast { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public override void Initialize()
        {
            // The base class is initialized first; the panel is built and added to the view
            // afterwards.
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            ConfigurationPanel.ConfigurationUpdated += new EventHandler<ConfigurationUpdatedEventArgs>(ConfigurationPanel_ConfigurationUpdated);
            ConfigurationPanel.AddConfiguration(Strings.GlowSmoothnessParam, Glow.SmoothnessConfiguration, "GlowSmoothnessConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.GlowBrightnessParam, Glow.BrightnessConfiguration, "GlowBrightnessConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.GlowContrastParam, Glow.ContrastConfiguration, "GlowContrastConfigurationKey");

            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        /// <summary>
        /// Builds a new Glow from the last values the panel reported. Before any update arrives,
        /// each value is 0, the default for a double property.
        /// </summary>
        protected override BaseEffect GetCydemexEffect()
        {
            return new Glow()
            {
                Smoothness = this.Smoothness,
                Brightness = this.Brightness,
                Contrast = this.Contrast
            };
        }

        /// <summary>
        /// Replaces the base Reset entirely and only resets the panel.
        /// </summary>
        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case SmoothnessIndex:
                    this.Smoothness = Convert.ToDouble(e.NewValue);
                    break;

                case BrightnessIndex:
                    this.Brightness = Convert.ToDouble(e.NewValue);
                    break;

                case ContrastIndex:
                    this.Contrast = Convert.ToDouble(e.NewValue);
                    break;

                default:
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
