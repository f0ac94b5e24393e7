#region Using Directives

using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using System.Collections.Generic;

#endregion

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// Defines the methods and properties needed to represent contract for stamp transformation.
    /// </summary>
    public class StampTransformationPresenter : BaseEffectTransformationPresenter
    {
        #region Constants and Fields

        /// <summary>
        /// Identifies Threshold spinner index on a configuration panel.
        /// </summary>
        private const int ThresholdIndex = 0;

        /// <summary>
        /// Identifies Smoothness spinner index on a configuration panel.
        /// </summary>
        private const int SmoothnessIndex = 1;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the threshold effect parameter value.
        /// </summary>
        /// <value>The threshold effect parameter value.</value>
        private double Threshold { get; set; }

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
        /// Initializes a new instance of the  <see cref="StampTransformationPresenter"/> class.
        /// </summary>
        /// <param name="view">
        /// The view which represents current presenter.
        /// </param>
        public StampTransformationPresenter(ITransformationView view)
            : base(view)
        {
            IntervalBetweenUpdates = 10;
        }

        #endregion

        #region Public Methods

        public override void Initialize()
        {
            base.Initialize();

            // The panel is created here rather than in the constructor, so each Initialize builds
            // a fresh panel and Release removes that same instance from the view.
            ConfigurationPanel = new ConfigurationPanel { Margin = new System.Windows.Thickness(20, 0, 20, 10) };

            // The handler is attached before the spinners are added, so any update the panel
            // raises while adding configurations still reaches this presenter.
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            // Spinners are indexed in the order they are added, so this call must stay first to
            // match ThresholdIndex (0) and the next one SmoothnessIndex (1); reordering them would
            // swap the two parameters.
            ConfigurationPanel.AddConfiguration(
                Strings.StampThresholdParam,
                Stamp.ThresholdConfiguration,
                "StampThresholdConfigurationKey");
            ConfigurationPanel.AddConfiguration(
                Strings.StampSmoothnessParam,
                Stamp.SmoothnessConfiguration,
                "StampSmoothnessConfigurationKey");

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
            // Threshold and Smoothness are passed unrounded here, unlike the sunny presenter,
            // which rounds its smoothness.
            return new Stamp { Threshold = Threshold, Smoothness = Smoothness, };
        }

        /// <summary>
        /// Resets values to defaults.
        /// </summary>
        public override void Reset()
        {
            // Reset goes through the panel rather than the properties, so the spinners themselves
            // return to their defaults and report them back through ConfigurationUpdated.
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
            // Only the two indices added in Initialize are expected; any other index means the
            // panel and the constants have drifted apart, and the handler throws rather than
            // ignore the change.
            switch (e.Index)
            {
                case ThresholdIndex:
                    Threshold = Convert.ToDouble(e.NewValue);
                    break;
                case SmoothnessIndex:
                    Smoothness = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    throw new InvalidOperationException();
            }

            // Every single slider change triggers a preview refresh; IntervalBetweenUpdates set in
            // the constructor is the value the base presenter is given for spacing these updates.
            UpdatePreview();
        }

        #endregion
    }
}
