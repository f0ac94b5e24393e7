/*
 * Drives the vintage preview with a single choice among the Seventies, Eighties and Glamour modes.
 * Initialize builds a ConfigurationPanel holding one labelled enum selector and adds it to the
 * view; Release removes it. Each selection is stored in Mode and refreshes the preview.
 * GetCydemexEffect wraps the current Mode in a new Vintage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using WP7.Cydemex.Controls;
using WP7.Cydemex.Imaging.Effects;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.UI.Views;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Presenters
{
	public class VintageTransformationPresenter : BaseEffectTransformationPresenter
	{
		#region const

		private const int ModeIndex = 0;

		#endregion

		#region Properties
		private Vintage.VintageMode Mode { get; set; }

		private ConfigurationPanel ConfigurationPanel { get; set; }

		#endregion

		#region Constructor

		public VintageTransformationPresenter( ITransformationView view )
			: base( view )
		{
			IntervalBetweenUpdates = 10;
		}

		#endregion

		#region Public methods

		public override void Initialize()
		{
			base.Initialize();

			ConfigurationPanel = new ConfigurationPanel();
			ConfigurationPanel.Margin = new Thickness( 20, 0, 20, 10 );
			ConfigurationPanel.ConfigurationUpdated += ConfigurationPanel_ConfigurationUpdated;

			// Maps each mode to its display label; the selector is given an empty title.
			var modeNames = new Dictionary<Vintage.VintageMode, string>
				{
                    {Vintage.VintageMode.Seventies, Strings.VintageSeventiesMode},
                    {Vintage.VintageMode.Eighties, Strings.VintageEightiesMode},
                    {Vintage.VintageMode.Glamour, Strings.VintageGlamourMode}
				};
			
			ConfigurationPanel.AddEnumConfiguration( string.Empty, Vintage.ModeConfiguration, modeNames, "VintageModeConfigurationKey" );

			View.ConfigurationPanel.Children.Add( ConfigurationPanel );
		}

		public override void Release()
		{
			base.Release();

			View.ConfigurationPanel.Children.Remove( ConfigurationPanel );
		}

		protected override BaseEffect GetCydemexEffect()
		{
			return new Vintage
			{
                Mode = this.Mode
			};
		}

		public override void Reset()
		{
			// Only the panel is reset; Mode itself changes only through ConfigurationUpdated.
			ConfigurationPanel.Reset();
		}

		#endregion

		#region Event Handlers

		private void ConfigurationPanel_ConfigurationUpdated( object sender, ConfigurationUpdatedEventArgs e )
		{
			switch( e.Index )
			{
				case ModeIndex:
                    // NewValue arrives as an object and is unboxed straight to the mode, with no
                    // Convert step like the numeric presenters use.
                    this.Mode = (Vintage.VintageMode)e.NewValue;
					break;

				default:
					throw new InvalidOperationException();
			}

			UpdatePreview();
		}

		#endregion
	}
}
