/*
 * Gives the sharpen effect one slider, placed in a ConfigurationPanel inside the view. Updates
 * raised by the panel arrive in the handler, which stores the value in Amount and redraws.
 * GetCydemexEffect puts that amount into a fresh Sharpen on each call.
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
    /// The sharpen effect with one slider for the amount.
    /// </summary>
    public class SharpenTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// The single row added in Initialize is row 0; the handler throws for any other index.
        /// </summary>
        private const int AmountIndex = 0;

        /// <summary>
        /// Holds 0 until the first update has been handled.
        /// </summary>
        private double Amount { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public SharpenTransformationPresenter(ITransformationView view)
            : base(view)
        {
            IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            // The handler is attached before the row is added, so an update raised while the row
            // is being added is still caught.
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            ConfigurationPanel.AddConfiguration(Strings.SharpenAmountParam, Sharpen.AmountConfiguration, "SharpenAmountConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new Sharpen { Amount = Amount };
        }

        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case AmountIndex:
                    Amount = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
