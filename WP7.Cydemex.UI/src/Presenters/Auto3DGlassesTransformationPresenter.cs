/*
 * Drives the 3D-glasses effect in the transformation view. Initialize adds a two-entry
 * configuration panel to the view and hooks touch handlers on the preview image; Release detaches
 * the handlers and removes the panel. Panel changes are stored in Grayscale and Amount. Touches on
 * the image move Center, which is kept in Settings.Current rather than in a field.
 * GetCydemexEffect copies all three into a new Auto3DGlasses each time it is called. Initialize
 * must run before Reset, because Reset uses the panel that Initialize creates.
 */
using System.Windows;
using System.Windows.Input;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Presenters {
    public class Auto3DGlassesTransformationPresenter : BaseEffectTransformationPresenter {
        #region Constants

        /// <summary>
        /// The switch in ConfigurationPanel_ConfigurationUpdated compares e.Index with these
        /// values, and they follow the order of the AddConfiguration calls in Initialize: grayscale
        /// is added first and amount second.
        /// </summary>
        private const int GrayscaleIndex = 0;
        private const int AmountIndex = 1;
        
        #endregion

        #region Private props

        /// <summary>
        /// These hold the last values the panel reported, and they stay false and 0 until an update
        /// arrives. Amount is handed to the effect as its ScaleX.
        /// </summary>
        private bool Grayscale { get; set; }
        private double Amount { get; set; }
        /// <summary>
        /// The center is read and written through Settings.Current under a fixed key, so it
        /// outlives this presenter. The effect's default center is passed as the fallback value.
        /// </summary>
        private System.Windows.Point Center {
            get { return Settings.Current.GetValue<Point>("Auto3DGlassesCenterConfigurationKey", Auto3DGlasses.CenterConfiguration.DefaultValue); }
            set { Settings.Current.SetValue("Auto3DGlassesCenterConfigurationKey", value); }
        }
        private ConfigurationPanel ConfigurationPanel { get; set; }

        #endregion

        #region Public Methods

        public Auto3DGlassesTransformationPresenter(ITransformationView view)
            : base(view) {

            this.IntervalBetweenUpdates = 10;
            
        }

        #region ITransformationPresenter Members
        
        public override void Initialize() {
            base.Initialize();

            this.ConfigurationPanel = new ConfigurationPanel();
            this.ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            this.ConfigurationPanel.ConfigurationUpdated += this.ConfigurationPanel_ConfigurationUpdated;
            this.ConfigurationPanel.AddConfiguration(Strings.Auto3DGlassesGrayscaleParam, Auto3DGlasses.GrayscaleConfiguration, "Auto3DGlassesGrayscaleConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.Auto3DGlassesAmountParam, Auto3DGlasses.ScaleXConfiguration, "Auto3DGlassesAmountConfigurationKey");
            this.View.ConfigurationPanel.Children.Add(this.ConfigurationPanel);

            // User can set the effect's center
            this.View.PreviewImage.IsHitTestVisible = true;
            // Button down hides the help and sets the center, and each move sets it again. Only
            // button up requests a preview, so a drag does not ask for one on every move.
            this.View.PreviewImage.MouseLeftButtonDown += this.PreviewImage_MouseLeftButtonDown;
            this.View.PreviewImage.MouseMove += this.PreviewImage_MouseMove;
            this.View.PreviewImage.MouseLeftButtonUp += this.PreviewImage_MouseLeftButtonUp;
        }

        public override void Release() {
            base.Release();

            // This mirrors Initialize: the same three handlers are detached and hit testing is
            // switched off again.
            this.View.PreviewImage.IsHitTestVisible = false;
            this.View.PreviewImage.MouseLeftButtonDown -= this.PreviewImage_MouseLeftButtonDown;
            this.View.PreviewImage.MouseMove -= this.PreviewImage_MouseMove;
            this.View.PreviewImage.MouseLeftButtonUp -= this.PreviewImage_MouseLeftButtonUp;

            View.ConfigurationPanel.Children.Remove(this.ConfigurationPanel);
        }
        
        #endregion

        protected override BaseEffect GetCydemexEffect() {

            return new Auto3DGlasses {
                Center = this.Center,
                Grayscale = this.Grayscale,
                ScaleX = this.Amount
            };
        }

        #endregion

        public override void Reset() {
            // The center is not one of the panel's entries, so it is restored separately before
            // the panel is reset and a preview is requested.
            this.Center = Auto3DGlasses.CenterConfiguration.DefaultValue;

            this.ConfigurationPanel.Reset();
            
            this.UpdatePreview();
        }

        void UpdateCenterParameter(MouseEventArgs e) {

            double deltaX, deltaY;

            GestureUtils.GetRelativeDistanceFromCenter(e.GetPosition(View.PreviewImage), View.PreviewImage, out deltaX, out deltaY);

            // Both offsets are halved and the vertical one changes sign. For example, deltaX 0.4
            // and deltaY 0.6 give a center of (0.2, -0.3).
            this.Center = new Point(deltaX / 2, -deltaY / 2);
        }

        #region Events

        void PreviewImage_MouseMove(object sender, MouseEventArgs e) {

            UpdateCenterParameter(e);
        }

        void PreviewImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {

            View.HideHelp();
            UpdateCenterParameter(e);
        }

        void PreviewImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {

            this.UpdatePreview();
        }

        void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e) {

            // Convert turns whatever object the panel sends into the field's type. An index other
            // than the two added in Initialize throws InvalidOperationException.
            switch (e.Index) {
                case GrayscaleIndex:
                    this.Grayscale = System.Convert.ToBoolean(e.NewValue);
                    break;
                case AmountIndex:
                    this.Amount = System.Convert.ToDouble(e.NewValue);
                    break;
                default:
                    throw new System.InvalidOperationException();
            }

            this.UpdatePreview();
        }
        #endregion
    }
}
