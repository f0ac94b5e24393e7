/*
 * Ties the Orton effect to a configuration panel with smoothness and intensity entries. Initialize
 * creates the panel and adds it to the view. The ConfigurationUpdated handler copies each changed
 * value into a property and asks for a preview. GetCydemexEffect then builds a new Orton from
 * those properties. Release removes the panel from the view, and Reset needs the panel that
 * Initialize built.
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
    public class OrtonTransformationPresenter : BaseEffectTransformationPresenter {
        #region Constants

        /// <summary>
        /// These index values follow the order of the AddConfiguration calls: smoothness is at 0
        /// and intensity at 1.
        /// </summary>
        private const int SmoothnessIndex = 0;
        private const int IntensityIndex = 1;
        
        #endregion

        #region Private props

        /// <summary>
        /// These are 0 until the panel reports a value.
        /// </summary>
        private double Smoothness { get; set; }
        private double Intensity { get; set; }
        private ConfigurationPanel ConfigurationPanel { get; set; }

        #endregion

        #region Public Methods

        public OrtonTransformationPresenter(ITransformationView view)
            : base(view) {

            this.IntervalBetweenUpdates = 10;
            
        }

        #region ITransformationPresenter Members
        
        public override void Initialize() {
            base.Initialize();

            this.ConfigurationPanel = new ConfigurationPanel();
            this.ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            this.ConfigurationPanel.ConfigurationUpdated += this.ConfigurationPanel_ConfigurationUpdated;
            this.ConfigurationPanel.AddConfiguration(Strings.OrtonSmoothnessParam, Orton.SmoothnessConfiguration, "OrtonSmoothnessConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.OrtonIntensityParam, Orton.IntensityConfiguration, "OrtonIntensityConfigurationKey");
            this.View.ConfigurationPanel.Children.Add(this.ConfigurationPanel);
            
        }

        public override void Release() {
            base.Release();

            View.ConfigurationPanel.Children.Remove(this.ConfigurationPanel);
        }
        
        #endregion

        /// <summary>
        /// The effect is rebuilt on each call, so it carries whatever the panel last sent.
        /// </summary>
        protected override BaseEffect GetCydemexEffect() {

            return new Orton {
                Smoothness = this.Smoothness,
                Intensity = this.Intensity
            };
        }

        #endregion

        /// <summary>
        /// This resets the panel only; no preview is requested from here.
        /// </summary>
        public override void Reset() {
            this.ConfigurationPanel.Reset();
        }

        void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e) {

            switch (e.Index) {
                case SmoothnessIndex:
                    this.Smoothness = System.Convert.ToDouble(e.NewValue);
                    break;
                case IntensityIndex:
                    this.Intensity = System.Convert.ToDouble(e.NewValue);
                    break;                    
                default:
                    throw new System.InvalidOperationException();
            }

            this.UpdatePreview();
        }
    }
}
