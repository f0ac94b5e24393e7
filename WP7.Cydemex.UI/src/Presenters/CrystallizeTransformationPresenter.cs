/*
 * Lets the user set a single size for a crystallize effect and rebuilds the preview whenever it
 * changes. Initialize adds a one-entry ConfigurationPanel to the view and hooks its update event.
 * The handler stores the value in Size and calls UpdatePreview, which gets a Crystallize built by
 * GetCydemexEffect.
 */
using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using System.Windows;

namespace WP7.Cydemex.UI.Presenters
{
    public class CrystallizeTransformationPresenter : BaseEffectTransformationPresenter
    {
        private const int SizeIndex = 0;

        /// <summary>
        /// Size is 0 until the panel reports its first value.
        /// </summary>
        private double Size { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public CrystallizeTransformationPresenter(ITransformationView view)
            : base(view)
        {
            IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            ConfigurationPanel.AddConfiguration(Strings.CrystallizeSizeParam, Crystallize.SizeConfiguration, "CrystallizeSizeConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new Crystallize { Size = Size };
        }

        public override void Reset()
        {
            // Reset leaves Size alone here; Size changes only when the handler receives an update.
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case SizeIndex:
                    Size = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    // With one configuration, only index 0 is valid; any other index throws before
                    // the preview is touched.
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
