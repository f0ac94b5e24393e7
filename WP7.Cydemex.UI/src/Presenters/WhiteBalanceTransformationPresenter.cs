/*
 * Hooks the white-balance effect to a configuration panel with a single temperature entry.
 * Initialize builds the panel and adds it to the view. Each ConfigurationUpdated event stores the
 * temperature and requests a preview. GetCydemexEffect wraps the stored temperature in a new
 * WhiteBalance. Release removes the panel, and Reset uses the panel created in Initialize.
 */
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Utils;
using WP7.Cydemex.PropertyModel;

namespace WP7.Cydemex.UI.Presenters {
    public class WhiteBalanceTransformationPresenter : BaseEffectTransformationPresenter {
        #region Constants

        /// <summary>
        /// Temperature is the only entry added, so it reports index 0.
        /// </summary>
        private const int TemperatureIndex = 0;
        
        #endregion
        
        #region Private Members

        /// <summary>
        /// This stays 0 until the panel reports a temperature.
        /// </summary>
        private double Temperature { get; set; }
        private ConfigurationPanel ConfigurationPanel { get; set; }

        #endregion

        #region Public Methods

        public WhiteBalanceTransformationPresenter(ITransformationView view)
            : base(view) {

            this.IntervalBetweenUpdates = 10;
            
        }

        #region ITransformationPresenter Members
        
        public override void Initialize() {
            base.Initialize();

            this.ConfigurationPanel = new ConfigurationPanel();
            this.ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            this.ConfigurationPanel.ConfigurationUpdated += this.ConfigurationPanel_ConfigurationUpdated;
            this.ConfigurationPanel.AddConfiguration(Strings.WhiteBalanceTemperatureParam, WhiteBalance.TemperatureConfiguration, "WhiteBalanceTemperatureConfigurationKey");
            this.View.ConfigurationPanel.Children.Add(this.ConfigurationPanel);

        }

        public override void Release() {
            base.Release();
            
            View.ConfigurationPanel.Children.Remove(this.ConfigurationPanel);
        }
        
        #endregion

        /// <summary>
        /// A new WhiteBalance is created on each call from the current temperature.
        /// </summary>
        protected override BaseEffect GetCydemexEffect() {

            return new WhiteBalance {
                Temperature = this.Temperature,
            };
        }

        #endregion

        /// <summary>
        /// Only the panel is reset; this method requests no preview.
        /// </summary>
        public override void Reset() {
            this.ConfigurationPanel.Reset();
        }

        void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e) {

            switch (e.Index) {
                case TemperatureIndex:
                    this.Temperature = System.Convert.ToDouble(e.NewValue);
                    break;
                default:
                    throw new System.InvalidOperationException();
            }

            this.UpdatePreview();
        }


    }
}
