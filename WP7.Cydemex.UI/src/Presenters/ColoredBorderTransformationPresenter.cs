/*
 * Lets the user choose a border thickness and color and keeps the preview in step with those
 * choices. Initialize adds a two-entry ConfigurationPanel to the view. Each update from it is
 * stored in Thickness or Color and followed by UpdatePreview, which uses GetCydemexEffect to build
 * a ColoredBorder from both values.
 */
using System;
using System.Windows.Media;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    public class ColoredBorderTransformationPresenter : BaseEffectTransformationPresenter
    {
        private const int ThicknessIndex = 0;
        private const int ColorIndex = 1;

        private double Thickness { get; set; }

        /// <summary>
        /// Color is a struct, so until the panel reports a color it holds default(Color), with
        /// every channel and alpha at 0.
        /// </summary>
        private Color Color { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public ColoredBorderTransformationPresenter(ITransformationView view)
            : base(view)
        {
            IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            // The full name System.Windows.Thickness is needed because this class's own Thickness
            // property hides the type name.
            ConfigurationPanel.Margin = new System.Windows.Thickness(20, 0, 20, 10);
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            ConfigurationPanel.AddConfiguration(Strings.ColoredBorderThicknessParam, ColoredBorder.ThicknessConfiguration, "ColoredBorderThicknessConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.ColoredBorderColorParam, ColoredBorder.ColorConfiguration, "ColoredBorderColorConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new ColoredBorder { Thickness = Thickness, Color = Color };
        }

        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case ThicknessIndex:
                    Thickness = Convert.ToDouble(e.NewValue);
                    break;
                case ColorIndex:
                    // Unlike the numeric case, this is an unboxing cast, so NewValue must be a
                    // boxed Color; any other type throws InvalidCastException.
                    Color = (Color)e.NewValue;
                    break;
                default:
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
