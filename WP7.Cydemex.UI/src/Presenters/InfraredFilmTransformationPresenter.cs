/*
 * Lets the user set smoothness and noise intensity for an infrared film effect and refreshes the
 * preview on each change. Initialize adds a two-entry ConfigurationPanel to the view and hooks its
 * update event. The handler stores the value and calls UpdatePreview, which takes an InfraredFilm
 * from GetCydemexEffect.
 */
using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using System.Windows;

namespace WP7.Cydemex.UI.Presenters
{
    public class InfraredFilmTransformationPresenter : BaseEffectTransformationPresenter
    {
        private const int SmoothnessIndex = 0;
        private const int NoiseIntensityIndex = 1;

        /// <summary>
        /// Smoothness is an int, unlike the other parameters, so values from the panel are
        /// converted to whole numbers.
        /// </summary>
        private int Smoothness { get; set; }

        private double NoiseIntensity { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public InfraredFilmTransformationPresenter(ITransformationView view)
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
            ConfigurationPanel.AddConfiguration(Strings.InfraredFilmSmoothnessParam, InfraredFilm.SmoothnessConfiguration, "InfraredFilmSmoothnessConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.InfraredFilmNoiseIntensityParam, InfraredFilm.NoiseIntensityConfiguration, "InfraredFilmNoiseIntensityConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new InfraredFilm { Smoothness = Smoothness, NoiseIntensity = NoiseIntensity };
        }

        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case SmoothnessIndex:
                    // Convert.ToInt32 rounds a fractional double to the nearest integer, with
                    // halves going to the even one: 2.5 gives 2, 3.5 gives 4, and 2.6 gives 3.
                    Smoothness = Convert.ToInt32(e.NewValue);
                    break;
                case NoiseIntensityIndex:
                    // NoiseIntensity keeps its fraction, and a null value becomes 0.
                    NoiseIntensity = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
