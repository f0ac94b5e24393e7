using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{    
    /// <summary>
    /// Indica el presentador del efecto de transformación "Posterize"
    /// </summary>
    public class PosterizeTransformationPresenter : BaseEffectTransformationPresenter
    {
        #region Private constants
        /// <summary>
        /// Must match the position of the levels slider added in Initialize.
        /// </summary>
        private const int LevelsIndex = 0;
        #endregion
        #region Private Properties
        /// <summary>
        /// Niveles
        /// </summary>
        private double Levels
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
        public PosterizeTransformationPresenter( ITransformationView view ) : base( view )
        {
            // Interval between preview refreshes while the slider is dragged.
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
            // The key must stay unique to posterize so the levels value is not shared with another
            // effect.
            ConfigurationPanel.AddConfiguration( Strings.PosterizeLevelsParam, Posterize.LevelsConfiguration, "PosterizeLevelsConfigurationKey" );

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
            // The slider reports a continuous value, but posterize needs a whole number of levels;
            // for example 4.6 becomes 5.
            return new Posterize()
            {
                Levels = MathHelper.Round(Levels)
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
                case LevelsIndex:
                    // Stored unrounded; rounding happens only when the effect is built.
                    Levels = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    // An index outside the one configured slider is treated as a programming
                    // error.
                    throw new InvalidOperationException();

            }
           UpdatePreview();
        }
        #endregion
    }
}
