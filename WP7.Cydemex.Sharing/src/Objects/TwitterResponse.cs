using System.Xml.Serialization;

namespace WP7.Cydemex.Sharing.Objects
{
    /// <summary>
    /// Represents a generic response object from Twitter - wrapping either
    /// an error or a success message
    /// </summary>
    [XmlRoot("rsp")]
    public class TwitterResponse
    {
        /// <summary>
        /// Status message
        /// </summary>
        [XmlAttribute("stat")]
        public string Status { get; set; }

        /// <summary>
        /// Handle to a possible error message
        /// </summary>
        [XmlElement("err")]
        public TwitterErrorInfo Error { get; set; }
    }
}
