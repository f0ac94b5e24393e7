/*
 * Applies a smart blur whose radius and threshold come from two sliders on a ConfigurationPanel,
 * and hands the effect to the base presenter for preview. Initialize adds the panel to the view
 * and Release removes it, while each slider change stores its value and asks for a new preview.
 * GetCydemexEffect builds a fresh SmartBlur from the latest stored values each time it is called.
 */
using System;
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    public class SmartBlurTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// These indices must match the order of the AddConfiguration calls in Initialize, because
        /// the panel reports each change by position.
        /// </summary>
        private const int RadiusIndex = 0;
        private const int ThresholdIndex = 1;

        /// <summary>
        /// Stored as a double from the slider and rounded only when the effect is built; it holds 0
        /// until the panel reports a value.
        /// </summary>
        private double Radius { get; set; }

        private double Threshold { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public SmartBlurTransformationPresenter(ITransformationView view)
            : base(view)
        {
            // Sets the base presenter's spacing between preview refreshes while a slider is being
            // dragged.
            IntervalBetweenUpdates = 10;
        }

        /// <summary>
        /// Calls base.Initialize first, then builds the panel. The order of the AddConfiguration
        /// calls fixes indices 0 and 1.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            ConfigurationPanel.AddConfiguration(Strings.SmartBlurRadiusParam, SmartBlur.RadiusConfiguration, "SmartBlurRadiusConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.SmartBlurThresholdParam, SmartBlur.ThresholdConfiguration, "SmartBlurThresholdConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        /// <summary>
        /// Removes the panel that Initialize added, after the base has released its own state.
        /// </summary>
        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            // The radius is passed through MathHelper.Round, while the threshold is passed through
            // as a double.
            return new SmartBlur { Radius = MathHelper.Round(Radius), Threshold = Threshold };
        }

        /// <summary>
        /// Returns the panel's sliders to their reset values and does not call base.Reset.
        /// </summary>
        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        /// <summary>
        /// Converts the reported value to double and stores it by index; any index other than 0 or
        /// 1 throws InvalidOperationException.
        /// </summary>
        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case RadiusIndex:
                    Radius = Convert.ToDouble(e.NewValue);
                    break;
                case ThresholdIndex:
                    Threshold = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    throw new InvalidOperationException();
            }

            // Refreshes the preview after each change, so GetCydemexEffect picks up the new value.
            UpdatePreview();
        }
    }
}
