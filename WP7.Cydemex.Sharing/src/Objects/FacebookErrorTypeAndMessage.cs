using System.Runtime.Serialization;

namespace WP7.Cydemex.Sharing.Objects
{
    /// <summary>
    /// Represents an served error response from Facebook. For more information, see
    /// http://developers.facebook.com/docs/reference/api/errors/
    /// </summary>
    [DataContract]
    public class FacebookErrorTypeAndMessage
    {
        /// <summary>
        /// Get the error message
        /// </summary>
        [DataMember(Name="message")]
        public string Message { get; set; }

        /// <summary>
        /// Get the error type as fully qualified name - to get correct statusCodes
        /// please check http://developers.facebook.com/docs/reference/api/errors/
        /// </summary>
        [DataMember(Name="type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Represents status object, that contains what type of problem occured and
    /// a general message
    /// </summary>
    [DataContract]
    public class FacebookErrorInfo
    {
        /// <summary>
        /// Get an handle to the error returned from server, containing a type
        /// and message
        /// </summary>
        [DataMember(Name="error")]
        public FacebookErrorTypeAndMessage Error { get; set; }
    }
}
