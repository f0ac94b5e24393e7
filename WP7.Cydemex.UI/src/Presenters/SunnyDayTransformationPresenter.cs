using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using System.Collections.Generic;

namespace WP7.Cydemex.UI.Presenters
{
    public class SunnyDayTransformationPresenter : BaseEffectTransformationPresenter
    {
        #region Constants and Fields

        /// <summary>
        /// Identifies Smoothness spinner index on a configuration panel.
        /// </summary>
        private const int SmoothnessIndex = 0;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the smoothness effect parameter value.
        /// </summary>
        /// <value>The smoothness effect parameter value.</value>
        private double Smoothness { get; set; }

        /// <summary>
        /// Gets or sets configuration panel.
        /// </summary>
        /// <value>The configuration panel.</value>
        private ConfigurationPanel ConfigurationPanel { get; set; }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the  <see cref="SunnyDayTransformationPresenter"/> class.
        /// </summary>
        /// <param name="view">
        /// The view which represents current presenter.
        /// </param>
        public SunnyDayTransformationPresenter(ITransformationView view)
            : base(view)
        {
            IntervalBetweenUpdates = 10;
        }

        #endregion

        #region Public Methods

        public override void Initialize()
        {
            base.Initialize();

            // A new panel is built on each Initialize, and Release removes exactly this instance,
            // so Initialize and Release are expected to come in pairs.
            ConfigurationPanel = new ConfigurationPanel { Margin = new System.Windows.Thickness(20, 0, 20, 10) };

            // Subscribing before adding the configuration means updates raised during setup also
            // reach the handler.
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            // This is the only spinner, so it gets index 0, which is the value SmoothnessIndex
            // relies on.
            ConfigurationPanel.AddConfiguration(
                Strings.SunnyDaySmoothnessParam,
                SunnyDay.SmoothnessConfiguration,
                "SunnyDaySmoothnessConfigurationKey");

            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the cydemex effect, which must be executed over the image.
        /// </summary>
        /// <returns>The effect result.</returns>
        protected override BaseEffect GetCydemexEffect()
        {
            // Smoothness is rounded with MathHelper.Round before it reaches the effect, so
            // fractional spinner values map to whole steps.
            return new SunnyDay { Smoothness = MathHelper.Round(Smoothness),};
        }

        /// <summary>
        /// Resets values to defaults.
        /// </summary>
        public override void Reset()
        {
            // Resetting the panel lets the spinner report its default back through
            // ConfigurationUpdated, which updates Smoothness and the preview.
            ConfigurationPanel.Reset();
        }

        /// <summary>
        /// Fires when configuration parameter was updated.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The parameters of configuration changes.</param>
        private void ConfigurationPanel_ConfigurationUpdated(
            object sender, ConfigurationUpdatedEventArgs e)
        {
            // Any index other than the single smoothness spinner throws, so a spinner added to the
            // panel must also get a case here.
            switch (e.Index)
            {
                case SmoothnessIndex:
                    Smoothness = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }

        #endregion
    }
}
