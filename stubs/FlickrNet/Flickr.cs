// Stand-in of FlickrNet's Flickr class: the calls the app makes, signed (MD5 api_sig) and sent over HTTP.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace FlickrNet
{
    /// <summary>
    /// Talks to Flickr's REST, mobile auth and upload addresses. Every call answers on a
    /// background thread through its callback.
    /// </summary>
    public class Flickr
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Flickr's REST endpoint; settable so a stand-in of the service can answer it
        /// </summary>
        public static string RestUrl { get; set; } = "https://api.flickr.com/services/rest/";

        /// <summary>
        /// Flickr's upload endpoint
        /// </summary>
        public static string UploadUrl { get; set; } = "https://up.flickr.com/services/upload/";

        /// <summary>
        /// Flickr's sign-in page for mobile browsers
        /// </summary>
        public static string AuthMobileUrl { get; set; } = "http://m.flickr.com/services/auth/";

        public string ApiKey { get; set; }

        public string ApiSecret { get; set; }

        public string AuthToken { get; set; }

        /// <summary>
        /// Asks for a frob, the ticket the user then approves in the browser.
        /// </summary>
        public void AuthGetFrobAsync(Action<FlickrResult<string>> callback)
        {
            CallRest("flickr.auth.getFrob", new Dictionary<string, string>(), rsp => rsp.Element("frob").Value, callback);
        }

        /// <summary>
        /// The signed address of the sign-in page that approves the frob.
        /// </summary>
        public string AuthCalcUrlMobile(string frob, AuthLevel authLevel)
        {
            var parameters = new Dictionary<string, string>
            {
                { "api_key", ApiKey },
                { "perms", authLevel.ToString().ToLowerInvariant() },
                { "frob", frob }
            };
            return AuthMobileUrl + "?" + ToQuery(Sign(parameters));
        }

        /// <summary>
        /// Trades an approved frob for a token.
        /// </summary>
        public void AuthGetTokenAsync(string frob, Action<FlickrResult<Auth>> callback)
        {
            CallRest("flickr.auth.getToken", new Dictionary<string, string> { { "frob", frob } }, ReadAuth, callback);
        }

        /// <summary>
        /// Checks that a token is still valid.
        /// </summary>
        public void AuthCheckTokenAsync(string token, Action<FlickrResult<Auth>> callback)
        {
            CallRest("flickr.auth.checkToken", new Dictionary<string, string> { { "auth_token", token } }, ReadAuth, callback);
        }

        /// <summary>
        /// Uploads the photo read from the stream's position to its end, with AuthToken. The
        /// result is the new photo's id.
        /// </summary>
        public void UploadPictureAsync(Stream stream, string fileName, string title, string description, string tags,
            bool isPublic, bool isFamily, bool isFriend, ContentType contentType, SafetyLevel safetyLevel,
            HiddenFromSearch hiddenFromSearch, Action<FlickrResult<string>> callback)
        {
            var parameters = new Dictionary<string, string>
            {
                { "api_key", ApiKey },
                { "auth_token", AuthToken },
                { "title", title ?? string.Empty },
                { "description", description ?? string.Empty },
                { "tags", tags ?? string.Empty },
                { "is_public", isPublic ? "1" : "0" },
                { "is_family", isFamily ? "1" : "0" },
                { "is_friend", isFriend ? "1" : "0" },
                { "content_type", ((int)contentType).ToString() }
            };
            // None leaves the account's own default in force.
            if (safetyLevel != SafetyLevel.None)
            {
                parameters.Add("safety_level", ((int)safetyLevel).ToString());
            }
            if (hiddenFromSearch != HiddenFromSearch.None)
            {
                parameters.Add("hidden", ((int)hiddenFromSearch).ToString());
            }

            var photo = new MemoryStream();
            stream.CopyTo(photo);

            var content = new MultipartFormDataContent();
            foreach (var parameter in Sign(parameters))
            {
                content.Add(new StringContent(parameter.Value), parameter.Key);
            }
            var file = new ByteArrayContent(photo.ToArray());
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/jpeg");
            content.Add(file, "photo", fileName);

            Send(new HttpRequestMessage(HttpMethod.Post, UploadUrl) { Content = content }, rsp => rsp.Element("photoid").Value, callback);
        }

        #region Requests

        private void CallRest<T>(string method, Dictionary<string, string> parameters, Func<XElement, T> read, Action<FlickrResult<T>> callback)
        {
            parameters.Add("method", method);
            parameters.Add("api_key", ApiKey);
            Send(new HttpRequestMessage(HttpMethod.Get, RestUrl + "?" + ToQuery(Sign(parameters))), read, callback);
        }

        private static Auth ReadAuth(XElement rsp)
        {
            return new Auth { Token = rsp.Element("auth").Element("token").Value };
        }

        /// <summary>
        /// Sends the request on a background thread and reads Flickr's &lt;rsp stat="ok|fail"&gt; reply.
        /// </summary>
        private static void Send<T>(HttpRequestMessage request, Func<XElement, T> read, Action<FlickrResult<T>> callback)
        {
            Task.Run(() =>
            {
                var result = new FlickrResult<T>();
                try
                {
                    using (var response = Client.Send(request))
                    {
                        response.EnsureSuccessStatusCode();
                        var rsp = XElement.Parse(response.Content.ReadAsStringAsync().Result);
                        if ((string)rsp.Attribute("stat") == "ok")
                        {
                            result.Result = read(rsp);
                        }
                        else
                        {
                            var err = rsp.Element("err");
                            result.Error = new FlickrApiException((int)err.Attribute("code"), (string)err.Attribute("msg"));
                        }
                    }
                }
                catch (Exception e)
                {
                    result.Error = e;
                }
                callback(result);
            });
        }

        /// <summary>
        /// Adds api_sig: the MD5 of the secret followed by every name and value, sorted by name.
        /// </summary>
        private Dictionary<string, string> Sign(Dictionary<string, string> parameters)
        {
            var text = new StringBuilder(ApiSecret);
            foreach (var name in parameters.Keys.OrderBy(k => k, StringComparer.Ordinal))
            {
                text.Append(name).Append(parameters[name]);
            }
            parameters["api_sig"] = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text.ToString())));
            return parameters;
        }

        private static string ToQuery(Dictionary<string, string> parameters)
        {
            return string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
        }

        #endregion
    }
}
