/*
 * Shows a one-option panel for choosing the Psycho effect's mode and builds the effect with the
 * chosen mode. Initialize adds the panel to the view and subscribes to its updates. Each update
 * stores the mode and calls UpdatePreview, and GetCydemexEffect reads the stored mode. Initialize
 * must run before Reset or Release, which both use the panel it creates.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using WP7.Cydemex.Controls;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.UI.Assets;
using static WP7.Cydemex.Imaging.Effects.Psycho;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.PropertyModel;
using System.Collections.Generic;

namespace WP7.Cydemex.UI.Presenters
{
    public class PsychoTransformationPresenter : BaseEffectTransformationPresenter
    {
        #region Constants

        /// <summary>
        /// Index of the mode option, which is the first and only configuration added in Initialize.
        /// </summary>
        private const int ModeIndex = 0;        

        #endregion

        #region Properties

        private PsychoMode Mode { get; set; }

        private ConfigurationPanel ConfigurationPanel { get; set; }

        #endregion

        #region Constructor

        public PsychoTransformationPresenter(ITransformationView view) :
            base(view)
        {
            this.IntervalBetweenUpdates = 10;
        }
        #endregion

        #region ITransformationPresenter members

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new Thickness(20, 0, 20, 10);
            ConfigurationPanel.ConfigurationUpdated += new EventHandler<ConfigurationUpdatedEventArgs>(ConfigurationPanel_ConfigurationUpdated);

            // Maps each of the three modes to its localized label for the enum option.
            Dictionary<PsychoMode, string> psychoModeNames = new Dictionary<PsychoMode, string>();
            psychoModeNames.Add(PsychoMode.Berserk, Strings.PsychoBerserkMode);
            psychoModeNames.Add(PsychoMode.Schizo, Strings.PsychoSchizoMode);
            psychoModeNames.Add(PsychoMode.Dippy, Strings.PsychoDippyMode);
            ConfigurationPanel.AddEnumConfiguration<PsychoMode>(string.Empty, Psycho.ModeConfiguration, psychoModeNames, "PsychoModeConfigurationKey");

            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();
            // Removes the same panel instance that Initialize added.
            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new Psycho() { Mode = this.Mode };
        }

        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        private void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {
            // Any index other than ModeIndex throws, because the panel holds no other option.
            switch (e.Index)
            {
                case ModeIndex:
                    Mode = (PsychoMode)e.NewValue;
                    break;
                default:
                    throw new InvalidOperationException();
            }

            // Runs after Mode is stored, so the refreshed preview can use the new mode.
            UpdatePreview();
        }

        #endregion
    }
}
