using System;

namespace WP7.Cydemex.Sharing
{
    /// <summary>
    /// Represents an error that occured somewhere in communication
    /// with Facebook
    /// </summary>
    public class FacebookException : Exception
    {
        /// <summary>
        /// Get an errortype. Note, this implementation is built from
        /// the errors supplied in Facebook developer documentation.
        /// For more information see http://developers.facebook.com/docs/reference/api/errors/
        /// </summary>
        public string ErrorType { get; private set; }

        /// <summary>
        /// Default constructor, that creates an instance of the
        /// FacebookException class
        /// </summary>
        public FacebookException()
        {
        }

        /// <summary>
        /// Creates an instance of the FacebookException class, with error details.
        /// Please give errortype as a string representation of Facebooks error types
        /// or of known server errors.
        /// </summary>
        /// <param name="errorType">Type of error</param>
        /// <param name="message">Error message</param>
        public FacebookException(string errorType, string message)
            : base(message)
        {
            // ErrorType holds Facebook's "type" string, or a local label such as "Server" or
            // "Security" for transport failures.
            ErrorType = errorType;
        }

        /// <summary>
        /// Create an instance of the FacebookException class, that contains
        /// further information of the occured error. Please give errortype as 
        /// a string representation of Facebooks error types or of known server errors
        /// </summary>
        /// <param name="errorType">Type of error</param>
        /// <param name="message">Error message</param>
        /// <param name="innerException">Inner exception</param>
        public FacebookException(string errorType, string message, Exception innerException)
            : base(message, innerException)
        {
            // The inner exception keeps the original WebException or SecurityException for callers
            // to inspect.
            ErrorType = errorType;
        }
    }
}
