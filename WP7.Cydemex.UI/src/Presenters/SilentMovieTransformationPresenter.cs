using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// Indica el presentador del efecto de transformación "SilentMovie"
    /// </summary>
    public class SilentMovieTransformationPresenter : BaseEffectTransformationPresenter
    {
        #region Private constants
        /// <summary>
        /// Indexes follow the order of the AddConfiguration calls in Initialize: contrast first,
        /// noise second. Reordering those calls requires swapping these values.
        /// </summary>
        private const int ContrastIndex = 0;
        private const int NoiseIntensityIndex = 1;
        #endregion
        #region Private Properties
        /// <summary>
        /// Contraste
        /// </summary>
        private double Contrast
        {
            get;
            set;
        }
        /// <summary>
        /// Intensidad de ruido
        /// </summary>
        private double NoiseIntensity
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
        public SilentMovieTransformationPresenter( ITransformationView view ) : base( view )
        {
            // The base class waits this interval between preview refreshes, which keeps a
            // two-slider effect from redrawing on every small movement.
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
            ConfigurationPanel.Margin = new System.Windows.Thickness( 20, 0, 20, 10 );
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            // Each key must stay unique so that contrast and noise keep separate values.
            ConfigurationPanel.AddConfiguration( Strings.SilentMovieContrastParam, SilentMovie.ContrastConfiguration, "SilentMovieContrastConfigurationKey" );
            ConfigurationPanel.AddConfiguration( Strings.SilentMovieNoiseIntensityParam, SilentMovie.NoiseIntensityConfiguration, "SilentMovieNoiseIntensityConfigurationKey" );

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
            // Both values are read from the properties at the moment of the call, so a slider that
            // has not reported yet contributes the property's default of zero.
            return new SilentMovie()
            {
                Contrast = Contrast,
                NoiseIntensity = NoiseIntensity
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
                case ContrastIndex:
                    Contrast = Convert.ToDouble(e.NewValue);
                    break;
                case NoiseIntensityIndex:
                    NoiseIntensity = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    // An unknown index means the panel and these constants disagree, and this is
                    // treated as a programming error.
                    throw new InvalidOperationException();

            }
           // The preview is refreshed after every accepted change, whichever slider moved.
           UpdatePreview();
        }
        #endregion
    }
}
