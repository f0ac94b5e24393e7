/*
 * Drives the preview of a pencil-sketch effect with two settings, tip size and colour range.
 * Initialize builds a configuration panel for both settings, subscribes to its updates and puts it
 * in the view, and Release takes that same panel out again. Each update stores the new value in
 * the matching property and refreshes the preview. GetCydemexEffect then builds a new PencilSketch
 * from the stored values. Initialize must run before Reset or Release, because both use the panel
 * that it creates.
 */
using System;
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters {
    public class PencilSketchTransformationPresenter : BaseEffectTransformationPresenter {
        /// <summary>
        /// The update handler compares these values with e.Index; Initialize adds tip size first
        /// and colour range second.
        /// </summary>
        private const int TipSizeIndex = 0;
        private const int ColorRangeIndex = 1;

        private double TipSize { get; set; }
        private double ColorRange { get; set; }
        private ConfigurationPanel ConfigurationPanel { get; set; }

        public PencilSketchTransformationPresenter(ITransformationView view)
            : base(view) {
            this.IntervalBetweenUpdates = 10;
        }

        public override void Initialize() {
            base.Initialize();

            this.ConfigurationPanel = new ConfigurationPanel();
            this.ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            this.ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            this.ConfigurationPanel.AddConfiguration(Strings.PencilSketchTipSizeParam, PencilSketch.TipSizeConfiguration, "PencilSketchTipSizeConfigurationKey");
            this.ConfigurationPanel.AddConfiguration(Strings.PencilSketchColorRangeParam, PencilSketch.ColorRangeConfiguration, "PencilSketchColorRangeConfigurationKey");

            this.View.ConfigurationPanel.Children.Add(this.ConfigurationPanel);
        }

        public override void Release() {
            base.Release();
            this.View.ConfigurationPanel.Children.Remove(this.ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect() {
            return new PencilSketch {
                TipSize = this.TipSize,
                ColorRange = this.ColorRange
            };
        }

        public override void Reset() {
            this.ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e) {
            switch(e.Index) {
                case TipSizeIndex:
                    this.TipSize = Convert.ToDouble(e.NewValue);
                    break;
                case ColorRangeIndex:
                    this.ColorRange = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    // Any index other than these two throws instead of being ignored.
                    throw new InvalidOperationException();
            }

            this.UpdatePreview();                
        }
    }
}
