/*
 * Lets the user set an intensity for a diffuse effect and keeps the preview current. Initialize
 * builds a ConfigurationPanel with one intensity entry, subscribes to its updates and adds it to
 * the view. Each update sets Intensity and calls UpdatePreview, which takes its effect from
 * GetCydemexEffect.
 */
using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using System.Windows;

namespace WP7.Cydemex.UI.Presenters
{
    public class DiffuseTransformationPresenter : BaseEffectTransformationPresenter
    {
        private const int IntensityIndex = 0;

        private double Intensity { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public DiffuseTransformationPresenter(ITransformationView view)
            : base(view)
        {
            IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            // The base class is initialized before the panel is built, and in Release the base
            // class is released before the panel is removed.
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            ConfigurationPanel.AddConfiguration(Strings.DiffuseIntensityParam, Diffuse.IntensityConfiguration, "DiffuseIntensityConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            // Each call returns a fresh Diffuse carrying the current Intensity.
            return new Diffuse { Intensity = Intensity };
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
                default:
                    // Index values other than 0 throw InvalidOperationException.
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
