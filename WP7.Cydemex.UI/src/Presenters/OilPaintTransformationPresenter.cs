/*
 * Puts two oil-paint sliders, brush size and smoothness, into a ConfigurationPanel in the view.
 * Each change raised by the panel reaches the handler, which stores it in the property for that
 * row and redraws. GetCydemexEffect builds a new OilPaint from both stored values.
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
    /// The oil paint effect with sliders for the brush size and smoothness.
    /// </summary>
    public class OilPaintTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// BrushSize is row 0 and Smoothness row 1, matching the order of the two AddConfiguration
        /// calls.
        /// </summary>
        private const int BrushSizeIndex = 0;
        private const int SmoothnessIndex = 1;

        private int BrushSize { get; set; }

        private double Smoothness { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public OilPaintTransformationPresenter(ITransformationView view)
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
            ConfigurationPanel.AddConfiguration(Strings.OilPaintBrushSizeParam, OilPaint.BrushSizeConfiguration, "OilPaintBrushSizeConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.OilPaintSmoothnessParam, OilPaint.SmoothnessConfiguration, "OilPaintSmoothnessConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new OilPaint { BrushSize = BrushSize, Smoothness = Smoothness };
        }

        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case BrushSizeIndex:
                    // Brush size is whole: a double such as 4.5 is rounded to 4 by
                    // Convert.ToInt32, which breaks ties to even, while 5.5 becomes 6.
                    BrushSize = Convert.ToInt32(e.NewValue);
                    break;
                case SmoothnessIndex:
                    // Smoothness keeps its fraction, and a null reads as 0.
                    Smoothness = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    // Any other index throws before the redraw.
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
