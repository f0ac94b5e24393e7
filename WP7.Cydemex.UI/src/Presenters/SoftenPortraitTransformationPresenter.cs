/*
 * Couples the soften-portrait effect to a configuration panel with three entries: softness,
 * lightness and warmth. Initialize creates the panel and inserts it into the view. The
 * ConfigurationUpdated handler records each new value and requests a preview. GetCydemexEffect
 * assembles a new SoftenPortrait from the recorded values. Release pulls the panel out of the
 * view, and Reset depends on Initialize having created it.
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
    public class SoftenPortraitTransformationPresenter: BaseEffectTransformationPresenter {
        #region Constants

        /// <summary>
        /// These must follow the AddConfiguration order in Initialize: softness is 0, lightness is
        /// 1 and warmth is 2.
        /// </summary>
        private const int SoftnessIndex = 0;
        private const int LightnessIndex = 1;
        private const int WarmthIndex = 2;
        
        #endregion

        #region Private props

        /// <summary>
        /// Each is 0 until the panel sends its first value for that entry.
        /// </summary>
        private double Softness { get; set; }
        private double Lightness { get; set; }
        private double Warmth { get; set; }
        private ConfigurationPanel ConfigurationPanel { get; set; }

        #endregion

        #region Public Methods

        public SoftenPortraitTransformationPresenter(ITransformationView view)
            : base(view) {

            this.IntervalBetweenUpdates = 10;
            
        }

        #region ITransformationPresenter Members
        
        public override void Initialize() {
            base.Initialize();
            

            this.ConfigurationPanel = new ConfigurationPanel();
            this.ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            this.ConfigurationPanel.ConfigurationUpdated += this.ConfigurationPanel_ConfigurationUpdated;
            // Reordering these calls would change the index each entry reports to the handler.
            this.ConfigurationPanel.AddConfiguration(Strings.SoftenPortraitSoftnessParam, SoftenPortrait.SoftnessConfiguration, "SoftenPortraitSoftnessConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.SoftenPortraitLightnessParam, SoftenPortrait.LightnessConfiguration, "SoftenPortraitLightnessConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.SoftenPortraitWarmthParam, SoftenPortrait.WarmthConfiguration, "SoftenPortraitWarmthConfigurationKey");
            this.View.ConfigurationPanel.Children.Add(this.ConfigurationPanel);
            
        }

        public override void Release() {
            base.Release();

            View.ConfigurationPanel.Children.Remove(this.ConfigurationPanel);
        }
        
        #endregion

        /// <summary>
        /// Each call yields a new SoftenPortrait holding the current three values.
        /// </summary>
        protected override BaseEffect GetCydemexEffect() {

            return new SoftenPortrait {
                Softness = this.Softness,
                Lightness = this.Lightness,
                Warmth = this.Warmth
            };
        }

        #endregion

        /// <summary>
        /// Resets the panel's values without calling UpdatePreview here.
        /// </summary>
        public override void Reset() {
            this.ConfigurationPanel.Reset();
        }

        void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e) {

            switch (e.Index) {
                case SoftnessIndex:
                    this.Softness = System.Convert.ToDouble(e.NewValue);
                    break;
                case LightnessIndex:
                    this.Lightness = System.Convert.ToDouble(e.NewValue);
                    break;
                case WarmthIndex:
                    this.Warmth = System.Convert.ToDouble(e.NewValue);
                    break;
                default:
                    throw new System.InvalidOperationException();
            }

            this.UpdatePreview();
        }
    }
}
