/*
 * Offers one slider for the multiply effect through a ConfigurationPanel placed in the view.
 * Updates from the panel reach the handler, which stores the value in Multiplier and redraws.
 * GetCydemexEffect wraps that value in a fresh Multiply each time it is asked.
 */
using System;
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// The multiply effect with one slider for the multiplier.
    /// </summary>
    public class MultiplyTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// The only row, added in Initialize, sits at index 0.
        /// </summary>
        private const int MultiplierIndex = 0;

        private double Multiplier { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public MultiplyTransformationPresenter(ITransformationView view)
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
            ConfigurationPanel.AddConfiguration(Strings.MultiplyMultiplierParam, Multiply.MultiplierConfiguration, "MultiplyMultiplierConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new Multiply { Multiplier = Multiplier };
        }

        public override void Reset()
        {
            // Multiplier is left alone here; it changes only when the panel raises
            // ConfigurationUpdated.
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case MultiplierIndex:
                    Multiplier = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    // An unknown index throws, and UpdatePreview is not reached.
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
