using System.Windows;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using Microsoft.WebAnalytics;
using Microsoft.WebAnalytics.Behaviors;

namespace WP7.Cydemex.UI
{
	/// <summary>
	/// Starts and stops the assembly catalogs used to discover analytics plug-ins, which implement
	/// custom behaviors.
	/// </summary>
	public class AnalyticsService : IApplicationService
	{
		/// <summary>
		/// Called by the system during application initialization.
		/// </summary>
		/// <param name="context">The context for the service.</param>
		public void StartService( ApplicationServiceContext context )
		{
			// Catalogs given here decide which analytics parts composition can discover: the app's
			// own behaviours, the event definitions and the default behaviours. Leaving one out
			// hides its parts.
			CompositionHost.Initialize(
				new ComposablePartCatalog[]
				{
					// Add this line to discover custom plug-in behaviors in the host application.
					new System.ComponentModel.Composition.Hosting.AssemblyCatalog( Application.Current.GetType().Assembly ),

					// Add this line to include analytics event definitions from the Web Analytics API.
					new System.ComponentModel.Composition.Hosting.AssemblyCatalog( typeof( AnalyticsEvent ).Assembly ),

					// Add this line to include default behaviors from the Web Analytics API.
					new System.ComponentModel.Composition.Hosting.AssemblyCatalog( typeof( TrackAction ).Assembly )
				}
			);
		}

		/// <summary>
		/// Called by the system during application shutdown.
		/// </summary>
		public void StopService()
		{
		}
	}
}
