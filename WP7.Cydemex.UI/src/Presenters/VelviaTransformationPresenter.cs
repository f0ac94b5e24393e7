using System;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// Indica el presentador del efecto de transformación "Velvia"
    /// </summary>
    public class VelviaTransformationPresenter : BaseEffectTransformationPresenter
    {
        #region Private constants
        /// <summary>
        /// Must match the position of the slider added in Initialize; the panel reports index 0 for
        /// the first configuration it was given.
        /// </summary>
        private const int ValueIndex = 0;
        #endregion
        #region Private Properties
        /// <summary>
        /// Valor
        /// </summary>
        private double Value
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
        public VelviaTransformationPresenter( ITransformationView view ) : base( view )
        {
            // Interval the base class uses between preview refreshes while the slider moves, so
            // that each step of a drag does not rebuild the effect.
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
            // A new panel is built on every Initialize, so Release must remove this same instance
            // from the view before a later Initialize adds another one.
            ConfigurationPanel = new ConfigurationPanel();
            ConfigurationPanel.Margin = new System.Windows.Thickness( 20, 0, 20, 10 );
            ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;
            // The key string names this slider's setting and must stay unique across effects so
            // that two sliders do not share one value.
            ConfigurationPanel.AddConfiguration( Strings.VelviaValueParam, Velvia.ValueConfiguration, "VelviaValueConfigurationKey" );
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
            // A new effect is built from the current value each time, so the preview always
            // reflects the latest slider position.
            return new Velvia()
            {
                Value = Value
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
                case ValueIndex:
                    Value = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    // Any other index means the panel holds a configuration this presenter never
                    // added; it fails loudly rather than dropping the value.
                    throw new InvalidOperationException();

            }
           UpdatePreview();
        }
        #endregion
    }
}
