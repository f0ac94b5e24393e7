/*
 * Links the smooth-edges effect to a configuration panel with three entries: intensity, border
 * width and smoothness. Initialize builds the panel and places it in the view. Every
 * ConfigurationUpdated event stores one converted value and requests a preview. GetCydemexEffect
 * packs the three stored values into a new SmoothEdges. Release removes the panel again, and Reset
 * assumes Initialize has run.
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
    public class SmoothEdgesTransformationPresenter : BaseEffectTransformationPresenter {
        #region Constants

        /// <summary>
        /// The handler's switch relies on these matching the order in which Initialize adds the
        /// entries: intensity at 0, border width at 1 and smoothness at 2.
        /// </summary>
        private const int IntensityIndex = 0;
        private const int BorderWidthIndex = 1;
        private const int SmoothnessIndex = 2;
        
        #endregion

        #region Private props

        /// <summary>
        /// Each holds the last value the panel reported for its entry, and 0 before any report.
        /// </summary>
        private double Intensity { get; set; }
        private double BorderWidth { get; set; }
        private double Smoothness { get; set; }
        private ConfigurationPanel ConfigurationPanel { get; set; }

        #endregion

        #region Public Methods

        public SmoothEdgesTransformationPresenter(ITransformationView view)
            : base(view) {

                this.IntervalBetweenUpdates = 10;
            
        }

        #region ITransformationPresenter Members
        
        public override void Initialize() {
            base.Initialize();
            
            this.ConfigurationPanel = new ConfigurationPanel();
            this.ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            this.ConfigurationPanel.ConfigurationUpdated += this.ConfigurationPanel_ConfigurationUpdated;
            // The order of these three calls fixes the index each entry reports.
            this.ConfigurationPanel.AddConfiguration(Strings.SmoothEdgesIntensityParam, SmoothEdges.IntensityConfiguration, "SmoothEdgesIntensityConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.SmoothEdgesBorderWidthParam, SmoothEdges.BorderWidthConfiguration, "SmoothEdgesBorderWidthConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.SmoothEdgesSmoothnessParam, SmoothEdges.SmoothnessConfiguration, "SmoothEdgesSmoothnessConfigurationKey");
            this.View.ConfigurationPanel.Children.Add(this.ConfigurationPanel);
            
        }

        public override void Release() {
            base.Release();

            View.ConfigurationPanel.Children.Remove(this.ConfigurationPanel);
        }
        
        #endregion

        /// <summary>
        /// A fresh SmoothEdges is built on every call from the three stored values.
        /// </summary>
        protected override BaseEffect GetCydemexEffect() {

            return new SmoothEdges {
                Intensity = this.Intensity,
                BorderWidth = this.BorderWidth,
                Smoothness = this.Smoothness
            };
        }

        #endregion

        /// <summary>
        /// Only the panel is reset here; UpdatePreview is not called.
        /// </summary>
        public override void Reset() {
            this.ConfigurationPanel.Reset();
        }

        void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e) {

            switch (e.Index) {
                case IntensityIndex:
                    this.Intensity = System.Convert.ToDouble(e.NewValue);
                    break;
                case BorderWidthIndex:
                    this.BorderWidth = System.Convert.ToDouble(e.NewValue);
                    break;
                case SmoothnessIndex:
                    this.Smoothness = System.Convert.ToDouble(e.NewValue);
                    break;                    
                default:
                    throw new System.InvalidOperationException();
            }

            this.UpdatePreview();
        }
    }
}
