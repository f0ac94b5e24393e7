using System.Net;

namespace WP7.Cydemex.Sharing
{
    /// <summary>
    /// Helper class, used to pass arbitrary data in a web request
    /// through the callback event handlers
    /// </summary>
    internal class HttpWebRequestData
    {
        /// <summary>
        /// Arbitrary type of data that is needed somewhere in the
        /// process of the web request
        /// </summary>
        internal object Item;
        
        /// <summary>
        /// Handle to the web request
        /// </summary>
        internal WebRequest Request;
    }
}
