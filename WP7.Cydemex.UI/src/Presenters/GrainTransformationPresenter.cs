/*
 * Connects the grain effect to a configuration panel with two entries. Initialize builds the panel
 * with amount and balance entries and places it in the view. Each ConfigurationUpdated event
 * stores one value and requests a preview. GetCydemexEffect turns the stored values into a new
 * Grain. Release takes the panel out of the view, and Reset relies on Initialize having created
 * it.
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
    public class GrainTransformationPresenter: BaseEffectTransformationPresenter {
        #region Constants

        /// <summary>
        /// These values match the order of the AddConfiguration calls in Initialize: amount is
        /// added first and balance second.
        /// </summary>
        private const int AmountIndex = 0;
        private const int BalanceIndex = 1;
        
        #endregion

        #region Private props

        /// <summary>
        /// These keep the panel's last reported values and are 0 until the first update.
        /// </summary>
        private double Amount { get; set; }
        private double Balance { get; set; }
        private ConfigurationPanel ConfigurationPanel { get; set; }

        #endregion

        #region Public Methods

        public GrainTransformationPresenter(ITransformationView view)
            : base(view) {

            this.IntervalBetweenUpdates = 10;
            
        }

        #region ITransformationPresenter Members
        
        public override void Initialize() {
            base.Initialize();

            this.ConfigurationPanel = new ConfigurationPanel();
            this.ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            this.ConfigurationPanel.ConfigurationUpdated += this.ConfigurationPanel_ConfigurationUpdated;
            this.ConfigurationPanel.AddConfiguration(Strings.GrainAmountParam, Grain.AmountConfiguration, "GrainAmountConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.GrainBalanceParam, Grain.BalanceConfiguration, "GrainBalanceConfigurationKey");
            this.View.ConfigurationPanel.Children.Add(this.ConfigurationPanel);
            
        }

        public override void Release() {
            base.Release();

            View.ConfigurationPanel.Children.Remove(this.ConfigurationPanel);
        }
        #endregion

        /// <summary>
        /// A new Grain is built on every call, so it always carries the current amount and balance.
        /// </summary>
        protected override BaseEffect GetCydemexEffect() {

            return new Grain {
                Amount = this.Amount,
                Balance = this.Balance
            };
        }

        #endregion

        /// <summary>
        /// This only resets the panel's values; it does not call UpdatePreview itself.
        /// </summary>
        public override void Reset() {
            this.ConfigurationPanel.Reset();
        }

        void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e) {

            switch (e.Index) {
                case AmountIndex:
                    this.Amount = System.Convert.ToDouble(e.NewValue);
                    break;
                case BalanceIndex:
                    this.Balance = System.Convert.ToDouble(e.NewValue);
                    break;
                default:
                    throw new System.InvalidOperationException();
            }

            this.UpdatePreview();
        }
    }
}
