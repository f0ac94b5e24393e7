using System;

namespace WP7.Cydemex.Sharing
{
    /// <summary>
    /// Class containing event data when Facebook has been connected
    /// </summary>
    public class FacebookConnectedEventArgs : EventArgs
    {
        /// <summary>
        /// AccessToken uses to perform queries to Facebook
        /// </summary>
        public string AccessToken { get; private set; }

        /// <summary>
        /// Default contructor, that initializes the accessToken
        /// </summary>
        /// <param name="accessToken">Access token in use by Facebook</param>
        public FacebookConnectedEventArgs(string accessToken)
        {
            // The token is fixed at construction and cannot be changed afterwards.
            AccessToken = accessToken;
        }
    }
}
