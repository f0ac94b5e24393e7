/*
 * Connects a two-setting levels effect to the transformation view. Initialize builds a
 * ConfigurationPanel with a minimum entry and a maximum entry and puts it in the view. Each
 * ConfigurationUpdated event stores the new value in the property chosen by its index and then
 * asks for a preview. GetCydemexEffect builds a Levels effect from the two stored values. Release
 * takes the panel out of the view, and Reset hands off to the panel.
 */
using System;
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    public class LevelsTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// Compared with e.Index in the update handler; Initialize adds the entries in this same
        /// order.
        /// </summary>
        private const int MinimumIndex = 0;
        private const int MaximumIndex = 1;

        private double Minimum { get; set; }
        private double Maximum { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public LevelsTransformationPresenter(ITransformationView view)
            : base(view)
        {
            this.IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            this.ConfigurationPanel = new ConfigurationPanel()
            {
                Margin = new Thickness(20, 0, 20, 10)
            };
            // The handler is subscribed before any entry is added, so an update raised while
            // entries are added already reaches it.
            this.ConfigurationPanel.ConfigurationUpdated += this.ConfigurationPanel_ConfigurationUpdated;

            this.ConfigurationPanel.AddConfiguration(Strings.LevelsMinimumParam, Levels.MinimumConfiguration, "LevelsMinimumConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.LevelsMaximumParam, Levels.MaximumConfiguration, "LevelsMaximumConfigurationKey");

            this.View.ConfigurationPanel.Children.Add(this.ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();
            // Removes the same instance that Initialize added.
            this.View.ConfigurationPanel.Children.Remove(this.ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new Levels()
            {
                Minimum = this.Minimum,
                Maximum = this.Maximum,
            };
        }

        public override void Reset()
        {
            // Only the panel is reset; this method does not request a preview itself.
            this.ConfigurationPanel.Reset();
        }

        #region Event Handlers

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case MinimumIndex:
                    this.Minimum = Convert.ToDouble(e.NewValue);
                    break;

                case MaximumIndex:
                    this.Maximum = Convert.ToDouble(e.NewValue);
                    break;

                default:
                    // An index with no matching entry throws here, so no preview is requested for
                    // it.
                    throw new InvalidOperationException();
            }

            // Runs after every stored change, so the next GetCydemexEffect reads the newest
            // values.
            this.UpdatePreview();
        }

        #endregion
    }
}
