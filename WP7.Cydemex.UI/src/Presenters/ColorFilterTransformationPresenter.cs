using System;
using System.Windows.Media;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// Indica el presentador del efecto de transformación "ColorFilter"
    /// </summary>
    public class ColorFilterTransformationPresenter : BaseEffectTransformationPresenter
    {
        #region Private constants
        /// <summary>
        /// Indexes follow the order of the AddConfiguration calls: color first, then percentage.
        /// </summary>
        private const int ColorIndex = 0;
        private const int PercentageIndex = 1;
        #endregion
        #region Private Properties
        /// <summary>
        /// Color
        /// </summary>
        private Color Color
        {
            get;
            set;
        }
        /// <summary>
        /// Porcentaje
        /// </summary>
        private double Percentage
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
        public ColorFilterTransformationPresenter( ITransformationView view ) : base( view )
        {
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
            // The color configuration is added with an empty label, unlike the percentage slider.
            ConfigurationPanel.AddConfiguration( string.Empty, ColorFilter.ColorConfiguration, "ColorFilterColorConfigurationKey" );
            ConfigurationPanel.AddConfiguration( Strings.ColorFilterPercentageParam, ColorFilter.PercentageConfiguration, "ColorFilterPercentageConfigurationKey" );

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
            return new ColorFilter()
            {
                Color = Color,
                Percentage = Percentage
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
                case ColorIndex:
                    // The color configuration reports a Color; a value of any other type would
                    // throw InvalidCastException on this cast.
                    Color = (Color)e.NewValue;
                    break;
                case PercentageIndex:
                    // The percentage is passed to the effect exactly as the slider reports it,
                    // without rounding.
                    Percentage = Convert.ToDouble(e.NewValue);
                    break;
                default:
                    // An index beyond the two configured controls is treated as a programming
                    // error.
                    throw new InvalidOperationException();

            }
            UpdatePreview();
        }
        #endregion
    }
}
