/*
 * Lets the user set red, green and blue amounts for a cross processing effect and refreshes the
 * preview after each change. Initialize creates a ConfigurationPanel with three entries, hooks its
 * ConfigurationUpdated event and adds it to the view's panel. The handler copies each new value
 * into Red, Green or Blue and calls UpdatePreview, which asks GetCydemexEffect for an effect built
 * from all three. Release removes the panel again after the base class has released.
 */
using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using System.Windows;

namespace WP7.Cydemex.UI.Presenters
{
    public class CrossProcessingTransformationPresenter : BaseEffectTransformationPresenter
    {
        private const int RedIndex = 0;
        private const int GreenIndex = 1;
        private const int BlueIndex = 2;

        private double Red { get; set; }

        private double Green { get; set; }

        private double Blue { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public CrossProcessingTransformationPresenter(ITransformationView view)
            : base(view)
        {
            // The constructor only sets the update interval and builds no panel, so Reset called
            // before Initialize would fail on a null ConfigurationPanel.
            IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            ConfigurationPanel.AddConfiguration(Strings.CrossProcessingRedParam, CrossProcessing.RedConfiguration, "CrossProcessingRedConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.CrossProcessingGreenParam, CrossProcessing.GreenConfiguration, "CrossProcessingGreenConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.CrossProcessingBlueParam, CrossProcessing.BlueConfiguration, "CrossProcessingBlueConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new CrossProcessing { Red = Red, Green = Green, Blue = Blue };
        }

        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case RedIndex:
                    Red = Convert.ToDouble(e.NewValue);
                    break;
                case GreenIndex:
                    Green = Convert.ToDouble(e.NewValue);
                    break;
                case BlueIndex:
                    Blue = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    throw new InvalidOperationException();
            }

            // The preview refreshes after every accepted change, even when the new value equals
            // the old one.
            UpdatePreview();
        }
    }
}
