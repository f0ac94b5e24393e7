/*
 * Configures the night vision effect. After the base presenter initializes, a single
 * ConfigurationPanel entry controls whether the effect is inverted. Each change is stored and
 * triggers UpdatePreview, and GetCydemexEffect passes the stored flag to a new NightVision effect.
 * Release removes the panel once the base has released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WP7.Cydemex.UI.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.PropertyModel;
using WP7.Cydemex.Controls;

namespace WP7.Cydemex.UI.Presenters
{
    public class NightVisionTransformationPresenter : BaseEffectTransformationPresenter
    {
        public NightVisionTransformationPresenter(ITransformationView view)
            : base(view)
        {
            this.IntervalBetweenUpdates = 10;
        }

        const int InvertedIndex = 0;
        /// <summary>
        /// Stays false until the panel reports a value, since bool properties start as false.
        /// </summary>
        private bool Inverted { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            ConfigurationPanel.ConfigurationUpdated += new EventHandler<ConfigurationUpdatedEventArgs>(ConfigurationPanel_ConfigurationUpdated);
            ConfigurationPanel.AddConfiguration(Strings.NightVisionInvertedParam, NightVision.InvertedConfiguration, "NightVisionInvertedConfigurationKey");
            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new NightVision()
            {
                Inverted = this.Inverted
            };
        }

        /// <summary>
        /// Only the panel is reset; the base Reset is not called.
        /// </summary>
        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        /// <summary>
        /// e.NewValue goes through Convert.ToBoolean, so it must be a value that method accepts,
        /// such as a bool or the strings True or False. Any index other than 0 throws before the
        /// preview is refreshed.
        /// </summary>
        void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            switch (e.Index)
            {
                case InvertedIndex:
                    this.Inverted = Convert.ToBoolean(e.NewValue);
                    break;

                default:
                    throw new InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
