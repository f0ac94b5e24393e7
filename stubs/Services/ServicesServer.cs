// Stand-in of Facebook, TwitPic, Flickr, Bing geocoding and the changelog file: answers on 127.0.0.1 the requests the app sends.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Services
{
    /// <summary>
    /// One HttpListener on 127.0.0.1 that serves each service under the path the real one uses.
    /// Uploaded photos and their fields are written to the store folder; tokens, frobs and ids are
    /// made here and only those it made are accepted.
    /// </summary>
    public class ServicesServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Action<HttpListenerContext>> _routes;
        private readonly Dictionary<string, string> _options = new Dictionary<string, string>
        {
            { "--port", "8080" },
            { "--store", "received" },
            { "--twitpic", "cydemex:secret" },
            { "--flickr", "YOUR_FLICKR_API_KEY:YOUR_FLICKR_API_SECRET" },
            { "--changelog", Path.Combine(AppContext.BaseDirectory, "changelog.xml") },
            { "--facebook-signin", "allow" }
        };

        private readonly HashSet<string> _facebookTokens = new HashSet<string>();
        private readonly HashSet<string> _flickrTokens = new HashSet<string>();
        // Frobs handed out, with the token once the user approved them at the sign-in page.
        private readonly Dictionary<string, string> _flickrFrobs = new Dictionary<string, string>();
        private long _lastId = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;

        public ServicesServer(string[] args)
        {
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                _options[args[i]] = args[i + 1];
            }
            Store = Path.GetFullPath(_options["--store"]);
            BaseUrl = string.Format("http://127.0.0.1:{0}/", int.Parse(_options["--port"]));
            _listener.Prefixes.Add(BaseUrl);

            _routes = new Dictionary<string, Action<HttpListenerContext>>
            {
                { "/dialog/oauth", FacebookLogin },
                { "/me/photos", FacebookUpload },
                { "/api/uploadAndPost", TwitPicUpload },
                { "/services/rest/", FlickrRest },
                { "/services/auth/", FlickrLogin },
                { "/services/upload/", FlickrUpload },
                { "/webservices/v1/geocodeservice/GeocodeService.svc", Geocode },
                { "/wp7/photoeditor/changelog.xml", context => Reply(context, 200, "text/xml", File.ReadAllText(_options["--changelog"])) }
            };
        }

        public string BaseUrl { get; private set; }

        public string Store { get; private set; }

        public void Start()
        {
            Directory.CreateDirectory(Store);
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        /// <summary>
        /// Answers one request at a time, so the state above needs no lock.
        /// </summary>
        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Action<HttpListenerContext> route;
                    if (_routes.TryGetValue(context.Request.Url.AbsolutePath, out route))
                    {
                        route(context);
                    }
                    else
                    {
                        Reply(context, 404, "text/plain", "Not found");
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    Reply(context, 500, "text/plain", e.Message);
                }
            }
        }

        #region Facebook

        /// <summary>
        /// The OAuth dialog signs in at once: it sends the browser to redirect_uri with a new
        /// token in the fragment, as FacebookLogin reads it; with --facebook-signin refuse the user
        /// declines and it sends the browser to redirect_uri with Facebook's error instead.
        /// </summary>
        private void FacebookLogin(HttpListenerContext context)
        {
            if (_options["--facebook-signin"] == "refuse")
            {
                Redirect(context, context.Request.QueryString["redirect_uri"] + "?error_reason=user_denied&error=access_denied&error_description=The+user+denied+your+request.");
                return;
            }
            var token = NewToken();
            _facebookTokens.Add(token);
            Redirect(context, context.Request.QueryString["redirect_uri"] + "#access_token=" + token + "&expires_in=0");
        }

        /// <summary>
        /// Graph's photo upload. Errors come in the reply body, where FacebookApi reads them.
        /// </summary>
        private void FacebookUpload(HttpListenerContext context)
        {
            var form = MultipartForm.Read(context.Request);
            // An invalid token gets status 200 here, while Graph answers it with a 4xx status as
            // well as this error body.
            if (!_facebookTokens.Contains(form.Field("access_token")))
            {
                Reply(context, 200, "application/json",
                    "{\"error\":{\"type\":\"OAuthException\",\"message\":\"Invalid OAuth access token.\"}}");
                return;
            }
            var id = Keep("facebook", form);
            // Graph's photo upload also returns a post_id, but this reply carries only the id.
            Reply(context, 200, "application/json", "{\"id\":\"" + id + "\"}");
        }

        #endregion

        #region TwitPic

        private void TwitPicUpload(HttpListenerContext context)
        {
            var form = MultipartForm.Read(context.Request);
            // Only the username and password fields are checked, and the photo is only stored; the
            // real uploadAndPost also posts a tweet with it, which nothing here does.
            if (form.Field("username") + ":" + form.Field("password") != _options["--twitpic"])
            {
                Reply(context, 200, "text/xml",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?><rsp stat=\"fail\"><err code=\"1001\" msg=\"Invalid twitter username or password\" /></rsp>");
                return;
            }
            var id = Keep("twitpic", form);
            Reply(context, 200, "text/xml", string.Format(
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?><rsp stat=\"ok\"><mediaid>{0}</mediaid><mediaurl>{1}{0}</mediaurl></rsp>", id, BaseUrl));
        }

        #endregion

        #region Flickr

        private void FlickrRest(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var parameters = query.AllKeys.ToDictionary(k => k, k => query[k]);
            if (!FlickrSigned(context, parameters))
            {
                return;
            }
            string token;
            switch (parameters.GetValueOrDefault("method"))
            {
                case "flickr.auth.getFrob":
                    var frob = NewToken();
                    _flickrFrobs.Add(frob, null);
                    FlickrReply(context, "<frob>" + frob + "</frob>");
                    break;
                case "flickr.auth.getToken":
                    if (_flickrFrobs.TryGetValue(parameters.GetValueOrDefault("frob", string.Empty), out token) && token != null)
                    {
                        FlickrAuthReply(context, token);
                    }
                    else
                    {
                        FlickrError(context, 108, "Invalid frob");
                    }
                    break;
                case "flickr.auth.checkToken":
                    token = parameters.GetValueOrDefault("auth_token");
                    if (token != null && _flickrTokens.Contains(token))
                    {
                        FlickrAuthReply(context, token);
                    }
                    else
                    {
                        FlickrError(context, 98, "Invalid auth token");
                    }
                    break;
                default:
                    FlickrError(context, 112, "Method not found");
                    break;
            }
        }

        /// <summary>
        /// The mobile sign-in page approves the frob at once and sends the browser to the page
        /// FlickrLogin waits for.
        /// </summary>
        private void FlickrLogin(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var parameters = query.AllKeys.ToDictionary(k => k, k => query[k]);
            var frob = parameters.GetValueOrDefault("frob", string.Empty);
            // A bad signature or an unknown frob gets a plain-text 403 here rather than a page,
            // and no step asks the user to sign in before approval, as the real site does.
            if (!FlickrSigned(context, parameters) || !_flickrFrobs.ContainsKey(frob))
            {
                Reply(context, 403, "text/plain", "Sign-in refused");
                return;
            }
            var token = NewToken();
            _flickrFrobs[frob] = token;
            _flickrTokens.Add(token);
            Redirect(context, "http://m.flickr.com/services/auth/");
        }

        private void FlickrUpload(HttpListenerContext context)
        {
            var form = MultipartForm.Read(context.Request);
            if (!FlickrSigned(context, form.Fields))
            {
                return;
            }
            if (!_flickrTokens.Contains(form.Field("auth_token")))
            {
                FlickrError(context, 98, "Invalid auth token");
                return;
            }
            FlickrReply(context, "<photoid>" + Keep("flickr", form) + "</photoid>");
        }

        /// <summary>
        /// Checks api_key and api_sig (MD5 of the secret and every other name and value sorted by
        /// name); answers Flickr's error when they are wrong.
        /// </summary>
        private bool FlickrSigned(HttpListenerContext context, Dictionary<string, string> parameters)
        {
            var keyAndSecret = _options["--flickr"].Split(':');
            if (parameters.GetValueOrDefault("api_key") != keyAndSecret[0])
            {
                FlickrError(context, 100, "Invalid API Key");
                return false;
            }
            var signed = keyAndSecret[1] + string.Concat(parameters
                .Where(p => p.Key != "api_sig")
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => p.Key + p.Value));
            var signature = BitConverter.ToString(MD5.HashData(Encoding.UTF8.GetBytes(signed))).Replace("-", "");
            if (!signature.Equals(parameters.GetValueOrDefault("api_sig"), StringComparison.OrdinalIgnoreCase))
            {
                FlickrError(context, 96, "Invalid signature");
                return false;
            }
            return true;
        }

        private void FlickrAuthReply(HttpListenerContext context, string token)
        {
            // Every token reports the same fixed user and write permission, whatever frob or
            // sign-in produced it, whereas Flickr reports the signed-in account and the permission
            // it granted.
            FlickrReply(context, "<auth><token>" + token + "</token><perms>write</perms><user nsid=\"1@N00\" username=\"cydemex\" fullname=\"\" /></auth>");
        }

        private void FlickrError(HttpListenerContext context, int code, string message)
        {
            Reply(context, 200, "text/xml", string.Format("<?xml version=\"1.0\" encoding=\"utf-8\" ?><rsp stat=\"fail\"><err code=\"{0}\" msg=\"{1}\" /></rsp>", code, message));
        }

        private void FlickrReply(HttpListenerContext context, string content)
        {
            Reply(context, 200, "text/xml", "<?xml version=\"1.0\" encoding=\"utf-8\" ?><rsp stat=\"ok\">" + content + "</rsp>");
        }

        #endregion

        #region Bing geocoding

        private const string GeocodeNamespace = "http://dev.virtualearth.net/webservices/v1/geocode";
        private const string CommonNamespace = "http://dev.virtualearth.net/webservices/v1/common";

        /// <summary>
        /// The SOAP Geocode operation: a query that reads as "latitude, longitude" gives one result
        /// at that location; any other gives no results.
        /// </summary>
        private void Geocode(HttpListenerContext context)
        {
            // The request's Credentials are not read, so any key or none is accepted; the real
            // service rejects a request without a valid key.
            XDocument request = XDocument.Load(context.Request.InputStream);
            XElement query = request.Descendants().FirstOrDefault(e => e.Name.LocalName == "Query");
            string[] parts = query == null ? new string[0] : query.Value.Split(',');
            double latitude = 0, longitude = 0;
            bool found = parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude)
                && Math.Abs(latitude) <= 90 && Math.Abs(longitude) <= 180;

            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/", contracts = GeocodeNamespace + "/contracts";
            XNamespace geocode = GeocodeNamespace, common = CommonNamespace;
            var results = new XElement(geocode + "Results");
            if (found)
            {
                // Only Locations is filled. The real result also carries fields such as the
                // address, confidence and best view, and the real response has a ResponseSummary,
                // and all of these are absent here.
                results.Add(new XElement(common + "GeocodeResult",
                    new XElement(common + "Locations",
                        new XElement(common + "Location",
                            new XElement(common + "Altitude", 0),
                            new XElement(common + "Latitude", latitude),
                            new XElement(common + "Longitude", longitude)))));
            }
            var reply = new XElement(soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", soap),
                new XElement(soap + "Body",
                    new XElement(contracts + "GeocodeResponse",
                        new XElement(contracts + "GeocodeResult",
                            new XAttribute(XNamespace.Xmlns + "a", geocode),
                            new XAttribute(XNamespace.Xmlns + "b", common),
                            results))));
            Reply(context, 200, "text/xml", reply.ToString(SaveOptions.DisableFormatting));
        }

        #endregion

        #region Helpers

        private string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Writes the photo as SERVICE-ID.jpg (or .png) and its fields as SERVICE-ID.txt; returns
        /// the new id.
        /// </summary>
        private string Keep(string service, MultipartForm form)
        {
            var id = Interlocked.Increment(ref _lastId).ToString();
            var name = Path.Combine(Store, service + "-" + id);
            File.WriteAllBytes(name + (form.FileType == "image/png" ? ".png" : ".jpg"), form.File ?? new byte[0]);
            File.WriteAllLines(name + ".txt", form.Fields.Select(f => f.Key + "=" + f.Value));
            return id;
        }

        private static void Redirect(HttpListenerContext context, string location)
        {
            context.Response.RedirectLocation = location;
            Reply(context, 302, "text/html", "<html><body><a href=\"" + WebUtility.HtmlEncode(location) + "\">Continue</a></body></html>");
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        #endregion
    }
}
