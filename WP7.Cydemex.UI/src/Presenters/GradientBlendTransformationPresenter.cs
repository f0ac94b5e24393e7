using System;
using System.Windows.Media;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// Indica el presentador del efecto de transformación "GradientBlend"
    /// </summary>
    public class GradientBlendTransformationPresenter : BaseEffectTransformationPresenter
    {
        #region Private constants
        /// <summary>
        /// Indexes follow the order of the two AddColorConfiguration calls and then
        /// AddConfiguration in Initialize; color pickers and sliders share one index sequence.
        /// </summary>
        private const int Color1Index = 0;
        private const int Color2Index = 1;
        private const int SaturationIndex = 2;
        #endregion
        #region Private Properties
        /// <summary>
        /// Color1
        /// </summary>
        private Color Color1
        {
            get;
            set;
        }
        /// <summary>
        /// Color2
        /// </summary>
        private Color Color2
        {
            get;
            set;
        }
        /// <summary>
        /// Saturación
        /// </summary>
        private double Saturation
        {
            get;
            set;
        }
        /// <summary>
        /// Acceso a ConfigurationPanel
        /// </summary>
        private ConfigurationPanel ConfigurationPanel
        {
            get;
            set;
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="view"></param>
        public GradientBlendTransformationPresenter( ITransformationView view ) : base( view )
        {
            // Interval between preview refreshes during slider or color changes.
            IntervalBetweenUpdates = 10;
        }
        #endregion
        #region Presenter
        /// <summary>
        /// Inicializa el presentador
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            ConfigurationPanel = new ConfigurationPanel();
            // Margins differ from the other effects, with 5 at the top and none at the bottom,
            // presumably to fit two color pickers and a slider.
            ConfigurationPanel.Margin = new System.Windows.Thickness( 20, 5, 20, 0 );
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            ConfigurationPanel.AddColorConfiguration( Strings.GradientBlendColor1Param, GradientBlend.Color1Configuration, ColorPalette.PaletteFormat.Normal, "GradientBlendColor1ConfigurationKey" );
            ConfigurationPanel.AddColorConfiguration( Strings.GradientBlendColor2Param, GradientBlend.Color2Configuration, ColorPalette.PaletteFormat.Normal, "GradientBlendColor2ConfigurationKey" );
            ConfigurationPanel.AddConfiguration( Strings.GradientBlendSaturationParam, GradientBlend.SaturationConfiguration, "GradientBlendSaturationConfigurationKey" );

            // Se agrega dinámicamente el panel de configuración de la transformación
            View.ConfigurationPanel.Children.Add( ConfigurationPanel );
        }
        /// <summary>
        /// Libera el presentador
        /// </summary>
        public override void Release()
        {
            base.Release();
            // Se quita dinámicamente el panel de configuración de la transformación
            View.ConfigurationPanel.Children.Remove( ConfigurationPanel );
        }
        /// <summary>
        /// Obtiene la transformación cydemex
        /// </summary>
        /// <returns></returns>
        protected override BaseEffect GetCydemexEffect()
        {
            return new GradientBlend()
            {
                Color1 = Color1,
                Color2 = Color2,
                Saturation = Saturation
            };
        }
        /// <summary>
        /// Resetea el panel de propiedades
        /// </summary>
        public override void Reset()
        {
            ConfigurationPanel.Reset();
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Evento que se ejecuta cada vez que el panel de configuración actualiza una calibración
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigurationPanel_ConfigurationUpdated( object sender, ConfigurationUpdatedEventArgs e )
        {
            switch ( e.Index )
            {
                case Color1Index:
                    // Color pickers report a Color value, so a direct unboxing cast is used; a
                    // value of any other type would throw InvalidCastException here.
                    Color1 = (Color)e.NewValue;
                    break;
                case Color2Index:
                    Color2 = (Color)e.NewValue;
                    break;
                case SaturationIndex:
                    // The saturation slider reports a numeric value and is converted like the
                    // other sliders.
                    Saturation = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    // An unknown index means the panel and these constants disagree.
                    throw new InvalidOperationException();

            }
            UpdatePreview();
        }
        #endregion
    }
}
