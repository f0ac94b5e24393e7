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
        /// Default constructor, that initializes the accessToken
        /// </summary>
        /// <param name="accessToken">Access token in use by Flickr</param>
        public FlickrConnectedEventArgs(string accessToken)
        {
            // The token is set once here and is read-only afterwards.
            AuthToken = accessToken;
        }
    }
}
