/*
 * Turns six sliders in a ConfigurationPanel into the settings of a ShadowHighlight effect.
 * Initialize creates the panel, attaches the update handler, adds the rows in a fixed order and
 * places the panel in the view; Release takes it out again. The handler uses the row index to pick
 * which double to store and then redraws, and GetCydemexEffect reads all six stored values into a
 * new effect.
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
    /// Presenter for ShadowsHighlights. The panel holds six rows, so the amount, tonal range and saturation
    /// of shadows and of highlights get one each; local contrast, compression and the colour masks stay at
    /// their defaults.
    /// </summary>
    public class ShadowHighlightTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// Indices 0–2 are the shadows rows and 3–5 the highlights rows, in the order the
        /// AddConfiguration calls add them; the fourth row, index 3, therefore sets
        /// HighlightsAmount.
        /// </summary>
        private const int ShadowsAmountIndex = 0;
        private const int ShadowsTonalRangeIndex = 1;
        private const int ShadowsSaturationIndex = 2;
        private const int HighlightsAmountIndex = 3;
        private const int HighlightsTonalRangeIndex = 4;
        private const int HighlightsSaturationIndex = 5;

        /// <summary>
        /// All six values are doubles that start at 0 until the handler stores a row's value.
        /// </summary>
        private double ShadowsAmount { get; set; }

        private double ShadowsTonalRange { get; set; }

        private double ShadowsSaturation { get; set; }

        private double HighlightsAmount { get; set; }

        private double HighlightsTonalRange { get; set; }

        private double HighlightsSaturation { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public ShadowHighlightTransformationPresenter(ITransformationView view)
            : base(view)
        {
            IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            // The handler is hooked up before any row is added, so an update raised while rows are
            // being added is not missed.
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            ConfigurationPanel.AddConfiguration(Strings.ShadowHighlightShadowsAmountParam, ShadowHighlight.ShadowsAmountConfiguration, "ShadowHighlightShadowsAmountConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.ShadowHighlightShadowsTonalRangeParam, ShadowHighlight.ShadowsTonalRangeConfiguration, "ShadowHighlightShadowsTonalRangeConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.ShadowHighlightShadowsSaturationParam, ShadowHighlight.ShadowsSaturationConfiguration, "ShadowHighlightShadowsSaturationConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.ShadowHighlightHighlightsAmountParam, ShadowHighlight.HighlightsAmountConfiguration, "ShadowHighlightHighlightsAmountConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.ShadowHighlightHighlightsTonalRangeParam, ShadowHighlight.HighlightsTonalRangeConfiguration, "ShadowHighlightHighlightsTonalRangeConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.ShadowHighlightHighlightsSaturationParam, ShadowHighlight.HighlightsSaturationConfiguration, "ShadowHighlightHighlightsSaturationConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            // A fresh effect is built on each call and sets only these six properties, so a value
            // stored by the handler shows up the next time an effect is requested.
            return new ShadowHighlight { ShadowsAmount = ShadowsAmount, ShadowsTonalRange = ShadowsTonalRange, ShadowsSaturation = ShadowsSaturation, HighlightsAmount = HighlightsAmount, HighlightsTonalRange = HighlightsTonalRange, HighlightsSaturation = HighlightsSaturation };
        }

        public override void Reset()
        {
            // Resets the panel; the six properties are changed only by the handler.
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case ShadowsAmountIndex:
                    ShadowsAmount = Convert.ToDouble(e.NewValue);
                    break;
                case ShadowsTonalRangeIndex:
                    ShadowsTonalRange = Convert.ToDouble(e.NewValue);
                    break;
                case ShadowsSaturationIndex:
                    ShadowsSaturation = Convert.ToDouble(e.NewValue);
                    break;
                case HighlightsAmountIndex:
                    HighlightsAmount = Convert.ToDouble(e.NewValue);
                    break;
                case HighlightsTonalRangeIndex:
                    HighlightsTonalRange = Convert.ToDouble(e.NewValue);
                    break;
                case HighlightsSaturationIndex:
                    HighlightsSaturation = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    // An index outside 0–5 throws before UpdatePreview, so no redraw happens for
                    // it.
                    throw new InvalidOperationException();
            }

            // UpdatePreview runs once per change, after the matching property is set, so the
            // redraw sees the new value.
            UpdatePreview();
        }
    }
}
