/*
 * Adjusts an image's brightness and contrast through two sliders on a ConfigurationPanel and hands
 * the effect to the base presenter for preview. Initialize adds the panel to the view and Release
 * removes it, while each slider change stores its value and asks for a new preview.
 * GetCydemexEffect builds a fresh Bcg from the latest stored values each time it is called.
 */
using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using System.Windows;
using System.Collections.Generic;
using System.Linq;

namespace WP7.Cydemex.UI.Presenters
{
    public class BcgTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// These indices must match the order of the AddConfiguration calls in Initialize, because
        /// the panel reports each change by position.
        /// </summary>
        private const int BrightnessIndex = 0;
        private const int ContrastIndex = 1;

        /// <summary>
        /// Holds 0 until the panel reports a value.
        /// </summary>
        private double Brightness { get; set; }

        private double Contrast { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public BcgTransformationPresenter(ITransformationView view)
            : base(view)
        {
            // Sets the base presenter's spacing between preview refreshes while a slider is being
            // dragged.
            IntervalBetweenUpdates = 10;
        }

        /// <summary>
        /// Calls base.Initialize first, then builds the panel. The order of the two
        /// AddConfiguration calls fixes indices 0 and 1, and each call gets its own key string.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            ConfigurationPanel.AddConfiguration(Strings.BcgBrightnessParam, Bcg.BrightnessConfiguration, "BcgBrightnessConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.BcgContrastParam, Bcg.ContrastConfiguration, "BcgContrastConfigurationKey");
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
            return new Bcg { Brightness = Brightness, Contrast = Contrast };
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
                case BrightnessIndex:
                    Brightness = Convert.ToDouble(e.NewValue);
                    break;
                case ContrastIndex:
                    Contrast = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    throw new InvalidOperationException();
            }

            // Refreshes the preview after each change, so the new value is used at once through
            // GetCydemexEffect.
            UpdatePreview();
        }
    }

}
