/*
 * Tests the Facebook, TwitPic and Flickr clients against the stub services. Two raw TCP listeners
 * also act as a server that never answers and as one that cuts its answer off.
 * SharingServicesFixture starts one services server for the test class with given TwitPic and
 * Flickr credentials, makes a small JPEG, and deletes its store at the end. Its static FreePort
 * and StartServices are also used by the UI tests. Each client call reports through a callback,
 * and Wait turns that into a blocking call with a 20-second limit.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using FlickrNet;
using PhoneHost;
using Services;
using SkiaSharp;
using WP7.Cydemex.Sharing;
using Xunit;

namespace WP7.Cydemex.Tests
{
    /// <summary>
    /// stubs/Services on a free loopback port, with the sharing clients pointed at it.
    /// </summary>
    public class SharingServicesFixture : IDisposable
    {
        /// <summary>
        /// Store is set before the server starts because the server keeps what it receives there,
        /// and Stored reads from the same folder.
        /// </summary>
        public SharingServicesFixture()
        {
            Store = Path.Combine(Path.GetTempPath(), "sharing-" + Guid.NewGuid().ToString("N"));
            // These options give the user and password and the API key and secret that the tests
            // below send. The wrong password and wrong secret tests use other values and are
            // refused.
            Server = StartServices(Store, "--twitpic", "alice:right", "--flickr", "key:secret");
            FacebookApi.AppId = "app";

            using (var bitmap = new SKBitmap(64, 48))
            {
                // A plain colour fill; its JPEG bytes are compared byte for byte with what the
                // services store.
                bitmap.Erase(new SKColor(200, 120, 40));
                Jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray();
            }
        }

        /// <summary>
        /// A loopback port nobody listens on.
        /// </summary>
        internal static int FreePort()
        {
            // Port 0 has the system pick an unused port, and the listener is stopped at once so
            // the server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Starts stubs/Services on a free port, keeping what it receives under store, and points
        /// the app's outside services at it.
        /// </summary>
        internal static ServicesServer StartServices(string store, params string[] options)
        {
            // The port and store options come first, followed by any extra options for the
            // service.
            var server = new ServicesServer(new[] { "--port", FreePort().ToString(), "--store", store }.Concat(options).ToArray());
            server.Start();
            // The address the clients use is shared by all tests, which is why SharingTests joins
            // the UI collection.
            Phone.PointServicesAt(server.BaseUrl);
            return server;
        }

        public ServicesServer Server { get; private set; }

        public string Store { get; private set; }

        public byte[] Jpeg { get; private set; }

        /// <summary>
        /// The one photo the service stored under that id.
        /// </summary>
        public byte[] Stored(string service, string id)
        {
            // Reads the file named service-id.jpg, where id is what the upload answer returned.
            return File.ReadAllBytes(Path.Combine(Store, service + "-" + id + ".jpg"));
        }

        /// <summary>
        /// Opens a sign-in page as the login browser does and gives the address it is sent on to.
        /// </summary>
        public string SignIn(Uri page)
        {
            // Redirects are not followed, so the answer's Location header is the address the
            // sign-in page sends the browser on to.
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                return client.GetAsync(page).Result.Headers.Location.OriginalString;
            }
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Store, true);
        }
    }

    // The clients' addresses are shared with the UI tests, which point them at their own service.
    [Collection("UI")]
    public class SharingTests : IClassFixture<SharingServicesFixture>
    {
        private readonly SharingServicesFixture _services;

        public SharingTests(SharingServicesFixture services)
        {
            _services = services;
        }

        /// <summary>
        /// Start gets SetResult as the callback. The test fails with "no callback" if it isn't
        /// called within 20 seconds; otherwise the value passed is returned. A second call would
        /// throw, since a TaskCompletionSource completes only once.
        /// </summary>
        private static T Wait<T>(Action<Action<T>> start)
        {
            var done = new TaskCompletionSource<T>();
            start(done.SetResult);
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)), "no callback");
            return done.Task.Result;
        }

        [Fact]
        public void FacebookUploadsThePhotoWithTheTokenFromSignIn()
        {
            var redirect = _services.SignIn(FacebookApi.LoginUri);
            Assert.StartsWith("http://www.facebook.com/connect/login_success.html#access_token=", redirect);
            // The token follows access_token= and ends at the next & or at the end of the string.
            var token = redirect.Split("access_token=")[1].Split('&')[0];

            var item = Wait<FacebookWorkItem>(done => FacebookApi.UploadPhoto(token, MimeType.Jpeg, _services.Jpeg, "hello", done));

            Assert.Null(item.Error);
            // The JSON answer's id is the name under which the service stored the upload.
            var id = System.Text.Json.JsonDocument.Parse(item.Result).RootElement.GetProperty("id").GetString();
            Assert.Equal(_services.Jpeg, _services.Stored("facebook", id));
        }

        [Fact]
        public void FacebookReportsABadTokenAsFacebookException()
        {
            var item = Wait<FacebookWorkItem>(done => FacebookApi.UploadPhoto("not-issued", MimeType.Jpeg, _services.Jpeg, null, done));

            // A token that sign-in never issued is refused, and the error carries the type
            // OAuthException.
            var error = Assert.IsType<FacebookException>(item.Error);
            Assert.Equal("OAuthException", error.ErrorType);
        }

        [Fact]
        public void TwitPicUploadsThePhoto()
        {
            var item = Wait<TwitterWorkItem>(done => TwitterApi.UploadPhoto("alice", "right", MimeType.Jpeg, _services.Jpeg, "hi", done));

            Assert.Null(item.Error);
            // TwitPic answers with XML whose mediaid element names the stored file.
            var id = System.Xml.Linq.XElement.Parse(item.Result).Element("mediaid").Value;
            Assert.Equal(_services.Jpeg, _services.Stored("twitpic", id));
        }

        [Fact]
        public void TwitPicReportsAWrongPasswordAsTwitterException()
        {
            var item = Wait<TwitterWorkItem>(done => TwitterApi.UploadPhoto("alice", "wrong", MimeType.Jpeg, _services.Jpeg, "hi", done));

            var error = Assert.IsType<TwitterException>(item.Error);
            // The wrong password comes back as a TwitterException with error code 1001.
            Assert.Equal("1001", error.ErrorCode);
        }

        [Fact]
        public void CancelStopsARunningUpload()
        {
            // A server that takes the upload and never answers; Cancel comes once the upload is sent.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            var uri = new Uri("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/");
            var connections = new List<TcpClient>();
            // Waits for the client's connection, keeps it in connections and reads one byte from
            // it. Cancel therefore comes only after the upload has started, and this listener
            // never writes back.
            Action sent = () =>
            {
                var accept = silent.AcceptTcpClientAsync();
                Assert.True(accept.Wait(TimeSpan.FromSeconds(20)), "no upload");
                connections.Add(accept.Result);
                accept.Result.GetStream().ReadByte();
            };

            var facebook = Wait<FacebookWorkItem>(done =>
            {
                // QueueFileUpload returns the work item at once, and the callback only arrives
                // after Cancel below.
                var item = FacebookApi.QueueFileUpload(uri, "t", MimeType.Jpeg, _services.Jpeg, done);
                sent();
                FacebookApi.Cancel(item);
            });
            var twitter = Wait<TwitterWorkItem>(done =>
            {
                var item = TwitterApi.QueueFileUpload(uri, MimeType.Jpeg, _services.Jpeg, done);
                sent();
                TwitterApi.Cancel(item);
            });
            // The accepted connections stay open until both uploads are cancelled, so neither
            // upload ends because the server closed.
            connections.ForEach(connection => connection.Dispose());
            silent.Stop();

            // A cancelled Facebook upload is reported as FacebookException, while a cancelled
            // TwitPic one surfaces as the WebException itself.
            Assert.IsType<FacebookException>(facebook.Error);
            Assert.IsType<WebException>(twitter.Error);
        }

        [Fact]
        public void FacebookReportsAnAnswerCutOffAsFacebookException()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            var uri = new Uri("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/");
            Task.Run(() =>
            {
                // Reads the upload to its closing boundary, then the connection drops mid-answer.
                using (var client = server.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var received = new System.Text.StringBuilder();
                    var buffer = new byte[65536];
                    int read;
                    // Reading stops once the text so far ends with the multipart closing "--\r\n",
                    // or when the client closes. Latin1 maps each byte to one char, so the check
                    // works on binary JPEG data.
                    while (!received.ToString().EndsWith("--\r\n") && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        received.Append(System.Text.Encoding.Latin1.GetString(buffer, 0, read));
                    }
                    // The header promises 100 bytes but only a few follow before the using block
                    // closes the connection.
                    stream.Write(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 100\r\n\r\n{\"id\""));
                }
            });

            var item = Wait<FacebookWorkItem>(done => FacebookApi.QueueFileUpload(uri, "t", MimeType.Jpeg, _services.Jpeg, done));
            server.Stop();

            Assert.IsType<FacebookException>(item.Error);
        }

        [Fact]
        public void FlickrSignsInAndUploadsThePhoto()
        {
            var flickr = new Flickr { ApiKey = "key", ApiSecret = "secret" };
            var frob = Wait<FlickrResult<string>>(done => flickr.AuthGetFrobAsync(done));
            Assert.False(frob.HasError);
            // The mobile sign-in page answers with a redirect to the address checked here.
            Assert.Equal("http://m.flickr.com/services/auth/", _services.SignIn(new Uri(flickr.AuthCalcUrlMobile(frob.Result, AuthLevel.Write))));
            var auth = Wait<FlickrResult<Auth>>(done => flickr.AuthGetTokenAsync(frob.Result, done));
            Assert.False(auth.HasError);
            Assert.False(Wait<FlickrResult<Auth>>(done => flickr.AuthCheckTokenAsync(auth.Result.Token, done)).HasError);

            flickr.AuthToken = auth.Result.Token;
            // The title holds a non-ASCII letter, and the upload must still be accepted and
            // stored.
            var upload = Wait<FlickrResult<string>>(done => flickr.UploadPictureAsync(new MemoryStream(_services.Jpeg), "photo.jpg",
                "Title ü", "A description", "tag1 tag2", true, false, true,
                FlickrNet.ContentType.Photo, SafetyLevel.None, HiddenFromSearch.None, done));

            Assert.False(upload.HasError, upload.Error?.ToString());
            // The upload answer is the photo id, which names the stored file.
            Assert.Equal(_services.Jpeg, _services.Stored("flickr", upload.Result));
        }

        [Fact]
        public void FlickrReportsABadSignature()
        {
            // The secret differs from the one the services were started with.
            var flickr = new Flickr { ApiKey = "key", ApiSecret = "not-the-secret" };

            var frob = Wait<FlickrResult<string>>(done => flickr.AuthGetFrobAsync(done));

            Assert.True(frob.HasError);
            // The signature made with that secret is refused, and the error comes back as a
            // FlickrApiException with code 96.
            Assert.Equal(96, Assert.IsType<FlickrApiException>(frob.Error).Code);
        }
    }
}
