/*
 * Lets the user pick one of the retro looks from a list and rebuilds the effect with that mode.
 * Initialize creates the configuration panel, subscribes to its updates, registers a single enum
 * setting whose entries come from a mode-to-label map, and adds the panel to the view, while
 * Release removes it. Each update stores the chosen mode and refreshes the preview.
 * GetCydemexEffect returns a new Retro effect carrying the stored mode. Reset and Release rely on
 * the panel made in Initialize.
 */
using System.Collections.Generic;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using System.Windows;
namespace WP7.Cydemex.UI.Presenters
{
    public class RetroTransformationPresenter : BaseEffectTransformationPresenter
    {
        private const int ModeIndex = 0;

        //*********************
        //Transform parameters
        //*********************
        Retro.RetroMode Mode { get; set; }
        //*********************

        ConfigurationPanel ConfigurationPanel { get; set; }

        public RetroTransformationPresenter(ITransformationView view)
            : base(view)
        {
            this.IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel()
            {
                Margin = new Thickness(20, 0, 20, 10)
            };

            ConfigurationPanel.ConfigurationUpdated += new System.EventHandler<ConfigurationUpdatedEventArgs>(ConfigurationPanel_ConfigurationUpdated);

            // Maps each mode to its localized label for the list. Dictionary.Add throws on a
            // repeated key, so each mode may appear only once.
            Dictionary<Retro.RetroMode, string> modeNames = new Dictionary<Retro.RetroMode, string>();
            modeNames.Add(Retro.RetroMode.Lovely, Strings.RetroLovelyMode);
            modeNames.Add(Retro.RetroMode.Burned, Strings.RetroBurnedMode);
            modeNames.Add(Retro.RetroMode.Dodged, Strings.RetroDodgedMode);
            modeNames.Add(Retro.RetroMode.ExtremeDamage, Strings.RetroExtremeDamageMode);
            modeNames.Add(Retro.RetroMode.BrokenCamera, Strings.RetroBrokenCameraMode);

            ConfigurationPanel.AddEnumConfiguration(string.Empty, Retro.ModeConfiguration, modeNames, "RetroModeConfigurationKey");

            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new Retro()
            {
                Mode = this.Mode
            };
        }

        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }

        void ConfigurationPanel_ConfigurationUpdated(object sender, ConfigurationUpdatedEventArgs e)
        {            
            switch (e.Index)
            {
                case ModeIndex:
                    // This cast unboxes NewValue, so it must hold a RetroMode or its underlying
                    // integer type. A null value throws NullReferenceException.
                    Mode = (Retro.RetroMode)e.NewValue;
                    break;
                default:
                    // Only one setting is registered, so any index other than ModeIndex is treated
                    // as an error.
                    throw new System.InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
