/*
 * Connects a per-channel saturation effect to the transformation view. Initialize builds a
 * ConfigurationPanel with one amount entry each for red, green and blue, and adds it to the view.
 * Each ConfigurationUpdated event uses its index to pick the channel property that stores the new
 * value, then requests a preview. GetCydemexEffect builds a ManualSaturation effect from the three
 * stored amounts. Release removes the panel, and Reset hands off to it.
 */
using System;
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    public class ManualSaturationTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// Compared with e.Index in the handler; the entries are added in Initialize in this same
        /// order (R, G, B).
        /// </summary>
        private const int AmountRIndex = 0;
        private const int AmountGIndex = 1;
        private const int AmountBIndex = 2;

        private double AmountR { get; set; }
        private double AmountG { get; set; }
        private double AmountB { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public ManualSaturationTransformationPresenter(ITransformationView view)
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
            // Subscribed before the entries are added, so any update raised during
            // AddConfiguration already sets the amounts.
            this.ConfigurationPanel.ConfigurationUpdated += this.ConfigurationPanel_ConfigurationUpdated;

            this.ConfigurationPanel.AddConfiguration(Strings.ManualSaturationAmountRParam, ManualSaturation.AmountRConfiguration, "ManualSaturationAmountRConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.ManualSaturationAmountGParam, ManualSaturation.AmountGConfiguration, "ManualSaturationAmountGConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.ManualSaturationAmountBParam, ManualSaturation.AmountBConfiguration, "ManualSaturationAmountBConfigurationKey");

            this.View.ConfigurationPanel.Children.Add(this.ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();
            // Removes the instance that Initialize added to the view.
            this.View.ConfigurationPanel.Children.Remove(this.ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new ManualSaturation()
            {
                AmountR = this.AmountR,
                AmountG = this.AmountG,
                AmountB = this.AmountB,
            };
        }

        public override void Reset()
        {
            // Only the panel is reset, and no preview is requested here.
            this.ConfigurationPanel.Reset();
        }

        #region Event Handlers

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case AmountRIndex:
                    this.AmountR = Convert.ToDouble(e.NewValue);
                    break;
                case AmountGIndex:
                    this.AmountG = Convert.ToDouble(e.NewValue);
                    break;
                case AmountBIndex:
                    this.AmountB = Convert.ToDouble(e.NewValue);
                    break;

                default:
                    // An index outside the three channels throws, and no preview follows.
                    throw new InvalidOperationException();
            }

            // After each channel change, the preview is rebuilt from all three current amounts.
            this.UpdatePreview();
        }

        #endregion
    }
}
