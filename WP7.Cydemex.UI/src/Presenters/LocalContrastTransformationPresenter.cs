/*
 * Connects a three-setting local contrast effect to the transformation view. Initialize builds a
 * ConfigurationPanel with amount, radius and smoothness entries and adds it to the view's
 * container. Each ConfigurationUpdated event uses its index to pick the property that gets the new
 * value, then requests a preview. GetCydemexEffect builds a LocalContrast effect from the three
 * stored values. Release removes the panel from the view, and Reset hands off to the panel.
 */
using System;
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    public class LocalContrastTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// Compared with e.Index in the handler; the entries are added in Initialize in this same
        /// order (amount, radius, smoothness).
        /// </summary>
        private const int AmountIndex = 0;
        private const int RadiusIndex = 1;
        private const int SmoothnessIndex = 2;

        private double Amount { get; set; }
        private double Radius { get; set; }
        private double Smoothness { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public LocalContrastTransformationPresenter(ITransformationView view)
            : base(view)
        {
            this.IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            this.ConfigurationPanel = new ConfigurationPanel()
            {
                Margin = new Thickness(20, 0, 20, 10)
            };
            // Subscribing before the entries are added means any update the panel raises during
            // AddConfiguration is already handled.
            this.ConfigurationPanel.ConfigurationUpdated += this.ConfigurationPanel_ConfigurationUpdated;

            this.ConfigurationPanel.AddConfiguration(Strings.LocalContrastAmountParam, LocalContrast.AmountConfiguration, "LocalContrastAmountConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.LocalContrastRadiusParam, LocalContrast.RadiusConfiguration, "LocalContrastRadiusConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.LocalContrastSmoothnessParam, LocalContrast.SmoothnessConfiguration, "LocalContrastSmoothnessConfigurationKey");

            this.View.ConfigurationPanel.Children.Add(this.ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();
            // Removes the panel instance created in Initialize, so the view no longer shows its
            // sliders.
            this.View.ConfigurationPanel.Children.Remove(this.ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new LocalContrast()
            {
                Amount = this.Amount,
                Radius = this.Radius,
                Smoothness = this.Smoothness,
            };
        }

        public override void Reset()
        {
            // Resets the panel only and requests no preview here.
            this.ConfigurationPanel.Reset();
        }

        #region Event Handlers

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case AmountIndex:
                    this.Amount = Convert.ToDouble(e.NewValue);
                    break;
                case RadiusIndex:
                    this.Radius = Convert.ToDouble(e.NewValue);
                    break;
                case SmoothnessIndex:
                    this.Smoothness = Convert.ToDouble(e.NewValue);
                    break;

                default:
                    // An unknown index throws, and the preview below is skipped.
                    throw new InvalidOperationException();
            }

            // A preview follows each change, so the effect is rebuilt from all three current
            // values.
            this.UpdatePreview();
        }

        #endregion
    }
}
