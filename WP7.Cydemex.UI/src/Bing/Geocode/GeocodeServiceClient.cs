namespace WP7.Cydemex.UI.Bing.Geocode {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GeocodeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GeocodeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public WP7.Cydemex.UI.Bing.Geocode.GeocodeResponse Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((WP7.Cydemex.UI.Bing.Geocode.GeocodeResponse)(this.results[0]));
            }
        }
    }
    
    /// <summary>
    /// Sends the SOAP request to ServiceUri (Bing's geocode service unless pointed elsewhere) and
    /// raises GeocodeCompleted on the UI thread.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GeocodeServiceClient : System.ServiceModel.ClientBase<WP7.Cydemex.UI.Bing.Geocode.IGeocodeService> {
        
        /// <summary>
        /// Address of Bing's geocode service; settable so a caller can point it elsewhere.
        /// </summary>
        public static System.Uri ServiceUri { get; set; } = new System.Uri("http://dev.virtualearth.net/webservices/v1/geocodeservice/GeocodeService.svc");
        
        public GeocodeServiceClient() : 
                base(new System.ServiceModel.BasicHttpBinding() { MaxReceivedMessageSize = 2147483647 }, new System.ServiceModel.EndpointAddress(ServiceUri)) {
        }
        
        public event System.EventHandler<GeocodeCompletedEventArgs> GeocodeCompleted;
        
        public void GeocodeAsync(WP7.Cydemex.UI.Bing.Geocode.GeocodeRequest request) {
            this.GeocodeAsync(request, null);
        }
        
        public void GeocodeAsync(WP7.Cydemex.UI.Bing.Geocode.GeocodeRequest request, object userState) {
            WP7.Cydemex.UI.Bing.Geocode.IGeocodeService channel = base.Channel;
            channel.BeginGeocode(request, delegate(System.IAsyncResult result) {
                object[] results = new object[1];
                System.Exception error = null;
                try {
                    results[0] = channel.EndGeocode(result);
                }
                catch (System.Exception ex) {
                    error = ex;
                }
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(delegate() {
                    if ((this.GeocodeCompleted != null)) {
                        this.GeocodeCompleted(this, new GeocodeCompletedEventArgs(results, error, false, userState));
                    }
                });
            }, null);
        }
    }
}
