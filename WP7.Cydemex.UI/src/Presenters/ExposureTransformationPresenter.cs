/*
 * Presents the exposure effect with two adjustable parameters, value and gamma. They are shown in
 * a configuration panel that Initialize adds to the view and Release removes. Each panel change
 * updates the matching property and refreshes the preview, and GetCydemexEffect builds an Exposure
 * effect from the current values.
 */
using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    public class ExposureTransformationPresenter : BaseEffectTransformationPresenter
    {
        #region Constants

        const int ValueIndex = 0;
        const int GammaIndex = 1;

        #endregion

        #region Properties

        double Value { get; set; }
        double Gamma { get; set; }
        ConfigurationPanel ConfigurationPanel { get; set; }

        #endregion

        #region Constructors

        public ExposureTransformationPresenter(ITransformationView view) : base(view) 
        {
            // Sets the inherited update interval to 10; the noise presenter leaves the base value.
            IntervalBetweenUpdates = 10;
        }

        #endregion

        #region Methods

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new System.Windows.Thickness(20, 0, 20, 10);
            // The handler is attached before the configurations are added, and it maps e.Index 0
            // to the first configuration added below and 1 to the second.
            ConfigurationPanel.ConfigurationUpdated += new EventHandler<ConfigurationUpdatedEventArgs>(ConfigurationPanel_ConfigurationUpdated);
            ConfigurationPanel.AddConfiguration(Strings.ExposureValueParam, Exposure.ValueConfiguration, "ExposureValueConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.ExposureGammaParam, Exposure.GammaConfiguration, "ExposureGammaConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();
            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new Exposure
            {
                Value = this.Value,
                Gamma = this.Gamma
            };
        }

        public override void Reset()
        {
            this.ConfigurationPanel.Reset();
        }

        #endregion

        #region Events

        void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            // Any index other than the two constants throws, so a third configuration added in
            // Initialize needs its own case here.
            switch (e.Index)
            {
                case ValueIndex:
                    Value = Convert.ToDouble(e.NewValue);
                    break;

                case GammaIndex:
                    Gamma = Convert.ToDouble(e.NewValue);
                    break;

                default:
                    throw new InvalidOperationException();
            }

            // Runs after every change so the preview shows the new value.
            UpdatePreview();
        }

        #endregion
    }
}
