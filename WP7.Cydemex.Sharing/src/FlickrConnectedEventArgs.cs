using System;

namespace WP7.Cydemex.Sharing
{
    /// <summary>
    /// Class containing event data when Flickr has been connected
    /// </summary>
    public class FlickrConnectedEventArgs : EventArgs
    {
        /// <summary>
        /// AuthToken used to perform queries to Flickr
        /// </summary>
        public string AuthToken { get; private set; }

        /// <summary>
        /// Default constructor, that initializes the authToken
        /// </summary>
        /// <param name="authToken">Auth token in use by Flickr</param>
        public FlickrConnectedEventArgs(string authToken)
        {
            // The token is set once here and is read-only afterwards.
            AuthToken = authToken;
        }
    }
}
