/*
 * Presents the noise removal effect with amount and strength parameters, shown in a configuration
 * panel that Initialize adds to the view and Release removes. Panel changes update the matching
 * property and refresh the preview. GetCydemexEffect builds a RemoveNoise effect from these
 * values, rounding the amount.
 */
using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    public class RemoveNoiseTransformationPresenter : BaseEffectTransformationPresenter
    {
        #region Constants

        private const int AmountIndex = 0;
        private const int StrengthIndex = 1;

        #endregion

        #region Properties

        private double Amount { get; set; }
        private double Strength { get; set; }
        private ConfigurationPanel ConfigurationPanel { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// No update interval is set here, so the base class value applies.
        /// </summary>
        public RemoveNoiseTransformationPresenter(ITransformationView view) : base(view) { }

        #endregion

        #region Methods

        public override void Initialize()
        {
            base.Initialize();

            this.ConfigurationPanel = new ConfigurationPanel();
            this.ConfigurationPanel.Margin = new System.Windows.Thickness(20, 0, 20, 10);
            // Index 0 belongs to the amount configuration and 1 to the strength configuration,
            // matching the order of the AddConfiguration calls.
            this.ConfigurationPanel.ConfigurationUpdated += this.ConfigurationPanel_ConfigurationUpdated;
            this.ConfigurationPanel.AddConfiguration(Strings.RemoveNoiseAmountParam, RemoveNoise.AmountConfiguration, "RemoveNoiseAmountConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.RemoveNoiseStrengthParam, RemoveNoise.StrengthConfiguration, "RemoveNoiseStrengthConfigurationKey");
            this.View.ConfigurationPanel.Children.Add(this.ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();
            this.View.ConfigurationPanel.Children.Remove(this.ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            // Amount arrives from the panel as a double and is rounded with MathHelper.Round
            // before it reaches the effect; strength is passed unchanged.
            return new RemoveNoise
            {
                Amount = MathHelper.Round(this.Amount),
                Strength = this.Strength
            };
        }

        /// <summary>
        /// Delegates to the panel; Amount and Strength change only through ConfigurationUpdated.
        /// </summary>
        public override void Reset()
        {
            this.ConfigurationPanel.Reset();
        }

        #endregion

        #region Events

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case AmountIndex:
                    this.Amount = Convert.ToDouble(e.NewValue);
                    break;

                case StrengthIndex:
                    this.Strength = Convert.ToDouble(e.NewValue);
                    break;

                default:
                    // An unknown index throws InvalidOperationException instead of being ignored.
                    throw new InvalidOperationException();
            }
            this.UpdatePreview();
        }

        #endregion
    }
}
