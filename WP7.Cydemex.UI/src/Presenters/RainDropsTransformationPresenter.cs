/*
 * Builds a five-row ConfigurationPanel for the rain drops effect and adds it to the view. Every
 * change the panel raises goes through one handler that converts the value to the property's type,
 * stores it by row index and redraws. GetCydemexEffect copies all five stored values into a new
 * RainDrops, so the drawn effect always reflects the last value handled for each row.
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
    /// The rain drops effect with a row for each setting but the seed, which stays at its default.
    /// </summary>
    public class RainDropsTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// Indices 0–4 follow the order of the five AddConfiguration calls in Initialize; the
        /// handler relies on that match, so adding or moving a row means updating both.
        /// </summary>
        private const int MinimumDropSizeIndex = 0;
        private const int MaximumDropSizeIndex = 1;
        private const int AmountIndex = 2;
        private const int CoefficientIndex = 3;
        private const int LimitAreaIndex = 4;

        /// <summary>
        /// These five properties start at their type defaults (0, 0.0 or false) until the handler
        /// stores a value for their row, and GetCydemexEffect copies whatever they hold.
        /// </summary>
        private int MinimumDropSize { get; set; }

        private int MaximumDropSize { get; set; }

        private int Amount { get; set; }

        private double Coefficient { get; set; }

        private bool LimitArea { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public RainDropsTransformationPresenter(ITransformationView view)
            : base(view)
        {
            IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            // Subscribing before the rows are added means any update raised while rows are being
            // added is already handled.
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            ConfigurationPanel.AddConfiguration(Strings.RainDropsMinimumDropSizeParam, RainDrops.MinimumDropSizeConfiguration, "RainDropsMinimumDropSizeConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.RainDropsMaximumDropSizeParam, RainDrops.MaximumDropSizeConfiguration, "RainDropsMaximumDropSizeConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.RainDropsAmountParam, RainDrops.AmountConfiguration, "RainDropsAmountConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.RainDropsCoefficientParam, RainDrops.CoefficientConfiguration, "RainDropsCoefficientConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.RainDropsLimitAreaParam, RainDrops.LimitAreaConfiguration, "RainDropsLimitAreaConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new RainDrops { MinimumDropSize = MinimumDropSize, MaximumDropSize = MaximumDropSize, Amount = Amount, Coefficient = Coefficient, LimitArea = LimitArea };
        }

        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case MinimumDropSizeIndex:
                    // The size and amount rows use Convert.ToInt32, which rounds a fractional
                    // value to the nearest integer with ties to even, so 7.5 gives 8 and 6.5 gives
                    // 6.
                    MinimumDropSize = Convert.ToInt32(e.NewValue);
                    break;
                case MaximumDropSizeIndex:
                    MaximumDropSize = Convert.ToInt32(e.NewValue);
                    break;
                case AmountIndex:
                    Amount = Convert.ToInt32(e.NewValue);
                    break;
                case CoefficientIndex:
                    Coefficient = Convert.ToDouble(e.NewValue);
                    break;
                case LimitAreaIndex:
                    // The area limit is a switch; Convert.ToBoolean turns a null into false and
                    // any non-zero number into true.
                    LimitArea = Convert.ToBoolean(e.NewValue);
                    break;
                default:
                    // An index outside 0–4 throws and leaves the preview as it was.
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
