/*
 * Shows four check boxes for the mirror effect and keeps their values in four boolean properties.
 * Initialize builds a ConfigurationPanel, hooks its ConfigurationUpdated event, adds one row per
 * switch and puts the panel in the view. Each update lands in the handler, which stores the value
 * by row index and redraws the preview. GetCydemexEffect then copies the four switches into a new
 * Mirror.
 */
using System;
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// The mirror effect with a check box for each of its four switches.
    /// </summary>
    public class MirrorTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// Row positions 0 to 3 follow the order of the AddConfiguration calls in Initialize, and
        /// the handler matches e.Index against them, so adding or moving a row means changing both.
        /// </summary>
        private const int HorizontalIndex = 0;
        private const int VerticalIndex = 1;
        private const int InvertXAxisIndex = 2;
        private const int InvertYAxisIndex = 3;

        private bool Horizontal { get; set; }

        private bool Vertical { get; set; }

        private bool InvertXAxis { get; set; }

        private bool InvertYAxis { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public MirrorTransformationPresenter(ITransformationView view)
            : base(view)
        {
            IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            // The handler is attached before the rows are added, so any update the panel raises
            // while rows are being added already reaches the properties.
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            ConfigurationPanel.AddConfiguration(Strings.MirrorHorizontalParam, Mirror.HorizontalConfiguration, "MirrorHorizontalConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.MirrorVerticalParam, Mirror.VerticalConfiguration, "MirrorVerticalConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.MirrorInvertXAxisParam, Mirror.InvertXAxisConfiguration, "MirrorInvertXAxisConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.MirrorInvertYAxisParam, Mirror.InvertYAxisConfiguration, "MirrorInvertYAxisConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new Mirror { Horizontal = Horizontal, Vertical = Vertical, InvertXAxis = InvertXAxis, InvertYAxis = InvertYAxis };
        }

        public override void Reset()
        {
            // The switch properties are not touched here; they change only through
            // ConfigurationUpdated.
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case HorizontalIndex:
                    // Convert.ToBoolean maps a null value to false and any non-zero number to
                    // true.
                    Horizontal = Convert.ToBoolean(e.NewValue);
                    break;
                case VerticalIndex:
                    Vertical = Convert.ToBoolean(e.NewValue);
                    break;
                case InvertXAxisIndex:
                    InvertXAxis = Convert.ToBoolean(e.NewValue);
                    break;
                case InvertYAxisIndex:
                    InvertYAxis = Convert.ToBoolean(e.NewValue);
                    break;
                default:
                    // An index outside 0–3 throws before UpdatePreview, so the preview is left as
                    // it was.
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
