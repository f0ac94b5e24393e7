using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;

namespace WP7.Cydemex.Sharing.Objects
{
    /// <summary>
    /// Helper class used to parse a string returned
    /// by a web request, either as json or as xml
    /// </summary>
    public static class ObjectSerializer
    {
        /// <summary>
        /// Deserializes a "data" to a "T" object.
        /// </summary>
        public static T Deserialize<T>(string data) where T : class
        {
            // The input is parsed as JSON first, then as XML, because Facebook replies in JSON and
            // Twitpic in XML.
            T result;

            var serializer = new DataContractJsonSerializer(typeof(T));
            // A null data makes GetBytes throw outside the try. Callers check for null or empty
            // strings before calling.
            byte[] bytes = Encoding.UTF8.GetBytes(data);

            try
            {
                using (var stream = new MemoryStream(bytes))
                {
                    result = serializer.ReadObject(stream) as T;
                }
            }
            catch
            {
                // If JSON fails, the same bytes are tried as XML against T's XmlRoot mapping.
                var xmlSerializer = new XmlSerializer(typeof(T));
                try
                {
                    using (var stream = new MemoryStream(bytes))
                    {
                        result = xmlSerializer.Deserialize(stream) as T;
                    }
                }
                catch
                {
                    // Input that is neither valid JSON nor valid XML gives null instead of an
                    // exception.
                    result = null;
                }
            }

            return result;
        }

    }
}
