using System.Xml.Serialization;

namespace WP7.Cydemex.Sharing.Objects
{
    /// <summary>
    /// Represents an served error response from Twitter. For more information see
    /// http://dev.twitter.com/pages/responses_errors
    /// </summary>
    [XmlRoot("err")]
    public class TwitterErrorInfo
    {
        /// <summary>
        /// The localized message returned from the server
        /// </summary>
        [XmlAttribute("msg")]
        public string Message { get; set; }

        /// <summary>
        /// The error code lists seems to be still in development, so contact
        /// Twitter for a complete list
        /// </summary>
        [XmlAttribute("code")]
        public string Code { get; set; }
    }
}
