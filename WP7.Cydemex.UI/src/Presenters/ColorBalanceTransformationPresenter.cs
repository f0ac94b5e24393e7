/*
 * Lets the user tune the red, green and blue balance of a color balance effect and rebuilds the
 * preview on each change. Initialize builds a ConfigurationPanel with one entry per channel,
 * subscribes to its update event and places it in the view. Each update stores the new value in
 * the matching property and calls UpdatePreview, which gets a fresh effect from GetCydemexEffect.
 * Initialize must run before Reset or Release, since both use the panel it creates.
 */
using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using System.Windows;

namespace WP7.Cydemex.UI.Presenters
{
    public class ColorBalanceTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// These values line up with the order of the AddConfiguration calls in Initialize, so keep
        /// the two in step when a parameter is added or moved.
        /// </summary>
        private const int RedBalanceIndex = 0;
        private const int GreenBalanceIndex = 1;
        private const int BlueBalanceIndex = 2;

        /// <summary>
        /// All three balances start at 0 and hold the last value the panel reported.
        /// </summary>
        private double RedBalance { get; set; }

        private double GreenBalance { get; set; }

        private double BlueBalance { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public ColorBalanceTransformationPresenter(ITransformationView view)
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
            ConfigurationPanel.AddConfiguration(Strings.ColorBalanceRedBalanceParam, ColorBalance.RedBalanceConfiguration, "ColorBalanceRedBalanceConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.ColorBalanceGreenBalanceParam, ColorBalance.GreenBalanceConfiguration, "ColorBalanceGreenBalanceConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.ColorBalanceBlueBalanceParam, ColorBalance.BlueBalanceConfiguration, "ColorBalanceBlueBalanceConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            // A new effect is built on every call from the values held at that moment, so a later
            // change to a balance never alters an effect already returned.
            return new ColorBalance { RedBalance = RedBalance, GreenBalance = GreenBalance, BlueBalance = BlueBalance };
        }

        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case RedBalanceIndex:
                    RedBalance = Convert.ToDouble(e.NewValue);
                    break;
                case GreenBalanceIndex:
                    GreenBalance = Convert.ToDouble(e.NewValue);
                    break;
                case BlueBalanceIndex:
                    BlueBalance = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
