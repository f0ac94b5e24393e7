using System;
using WP7.Cydemex.Sharing.Objects;

namespace WP7.Cydemex.Sharing
{
    /// <summary>
    /// Represents an error that occured somewhere in communication
    /// with Twitter. For more information about Twitter error coded -
    /// see http://dev.twitter.com/pages/responses_errors
    /// </summary>
    public class TwitterException : Exception
    {
        /// <summary>
        /// Get an errorcode. Note, this implementation is built from
        /// the errors supplied in Twitter developer documentation.
        /// For more information see http://dev.twitter.com/pages/responses_errors#standard_errors
        /// </summary>
        public string ErrorCode { get; private set; }

        /// <summary>
        /// Default constructor, that creates an instance of the
        /// TwitterException class
        /// </summary>
        public TwitterException()
        {
        }

        /// <summary>
        /// Creates an instance of the TwitterException class, with error details.
        /// Please give errorcode as returned from Twitter
        /// or of known server errors.
        /// </summary>
        /// <param name="errorCode">Errorcode returned from twitter</param>
        /// <param name="message">Error message</param>
        public TwitterException(string errorCode, string message)
            : base(message)
        {
            // ErrorCode is kept as the raw string from the reply's "code" attribute and is never
            // parsed as a number.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Create an instance of the TwitterException class, that contains
        /// further information of the occured error. Please give errorcode as 
        /// returned from Twitter or of known server errors
        /// </summary>
        /// <param name="errorCode">Errorcode returned from twitter</param>
        /// <param name="message">Error message</param>
        /// <param name="innerException">Inner exception</param>
        public TwitterException(string errorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            // The inner exception keeps the underlying failure, while ErrorCode holds the
            // service's code.
            ErrorCode = errorCode;
        }
    }
}
