/*
 * Lets the user tune a pseudo-HDR effect through a configuration panel and rebuilds the effect
 * from the two chosen values. Initialize creates the panel, hooks its update event, registers the
 * amount and saturation settings and inserts the panel into the view, and Release takes it out
 * again. Each update stores the new value by index and then refreshes the preview.
 * GetCydemexEffect builds a fresh effect from the stored values whenever the base class asks for
 * one. Initialize has to run before Reset or Release, since both use the panel it creates.
 */
using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// Pseudo-HDR presenter
    /// </summary>
    /// <see cref="Imaging.Effects.PseudoHdr"/>
    public class PseudoHdrTransformationPresenter : BaseEffectTransformationPresenter
    {
        /// <summary>
        /// These indexes line up with the order of the AddConfiguration calls in Initialize, so
        /// reordering one without the other sends each change to the wrong property.
        /// </summary>
        private const int AmountIndex = 0;        
        private const int SaturationIndex = 1;        

        //*********************
        //Transform parameters
        //*********************
        private Double Amount { get; set; }
        private Double Saturation { get; set; }        
        //*********************

        private ConfigurationPanel ConfigurationPanel { get; set; }

        public PseudoHdrTransformationPresenter(ITransformationView view)
            : base(view)
        {
            this.IntervalBetweenUpdates = 10;
        }

        public override void Initialize()
        {
            base.Initialize();

            ConfigurationPanel = new ConfigurationPanel()
            {
                Margin = new System.Windows.Thickness(20, 0, 20, 10)
            };

            ConfigurationPanel.ConfigurationUpdated += new System.EventHandler<ConfigurationUpdatedEventArgs>(ConfigurationPanel_ConfigurationUpdated);

            ConfigurationPanel.AddConfiguration(Strings.PseudoHdrAmountParam, PseudoHdr.AmountConfiguration, "PseudoHdrAmountConfigurationKey");
            ConfigurationPanel.AddConfiguration(Strings.PseudoHdrSaturationParam, PseudoHdr.SaturationConfiguration, "PseudoHdrSaturationConfigurationKey");

            View.ConfigurationPanel.Children.Add(ConfigurationPanel);
        }

        public override void Release()
        {
            base.Release();

            View.ConfigurationPanel.Children.Remove(ConfigurationPanel);
        }

        protected override BaseEffect GetCydemexEffect()
        {
            return new PseudoHdr()
            {
                Amount = Amount,
                Saturation = Saturation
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
                case AmountIndex:
                    Amount = Convert.ToDouble(e.NewValue);                        
                    break;
                case SaturationIndex:
                    Saturation = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    // An index with no matching setting fails loudly instead of being silently
                    // ignored.
                    throw new System.InvalidOperationException();
            }

            UpdatePreview();
        }
    }
}
