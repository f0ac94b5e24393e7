/*
 * Exposes the mosaic tile size as one row in a ConfigurationPanel added to the view. The panel's
 * ConfigurationUpdated event feeds the handler, which stores the value in Size and redraws.
 * GetCydemexEffect builds each Mosaic from that stored size.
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
    /// The mosaic effect with one slider for the tile size.
    /// </summary>
    public class MosaicTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// Index 0 is the single row added in Initialize.
        /// </summary>
        private const int SizeIndex = 0;

        private int Size { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public MosaicTransformationPresenter(ITransformationView view)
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
            ConfigurationPanel.AddConfiguration(Strings.MosaicSizeParam, Mosaic.SizeConfiguration, "MosaicSizeConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new Mosaic { Size = Size };
        }

        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case SizeIndex:
                    // If the value arrives as a double, Convert.ToInt32 rounds to the nearest
                    // integer with ties to even: 2.5 gives 2 and 3.5 gives 4.
                    Size = Convert.ToInt32(e.NewValue);
                    break;
                default:
                    // Any other index throws and skips the redraw.
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
