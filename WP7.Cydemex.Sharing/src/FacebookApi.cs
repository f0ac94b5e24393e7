using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using WP7.Cydemex.Sharing.Objects;
using System.Security;
using System.Web;

namespace WP7.Cydemex.Sharing
{
    /// <summary>
    /// Classes and methods used to upload or get data from
    /// or to Facebook
    /// </summary>
    public class FacebookApi
    {
        /// <summary>
        /// String litteral used by the request
        /// </summary>
        const string Boundary = "xYzCydeMexPhOtOeDiToRzYx";

        /// <summary>
        /// Flag used to check if there already is a webrequest running
        /// </summary>
        private static bool _isProcessingRequest = false;
        /// <summary>
        /// Current queue of tasks for the FacebookApi class; its lock guards it, the flag and the
        /// running item, since requests complete on other threads
        /// </summary>
        private static List<FacebookWorkItem> _queue = new List<FacebookWorkItem>();
        /// <summary>
        /// The item started last, with its upload request (none for Get and Post items)
        /// </summary>
        private static HttpWebRequestData _running = new HttpWebRequestData();
        /// <summary>
        /// The webclient handling HttpPost and HttpGet
        /// </summary>
        private static WebClient _client = new WebClient();

        /// <summary>
        /// Get and set the AppId, which is returned when registering
        /// a Facebook application
        /// </summary>
        public static string AppId { get; set; }

        /// <summary>
        /// Constructor, initializing the WebClient.
        /// </summary>
        static FacebookApi()
        {
            // Get and Post items run on this shared client, and these handlers finish them and
            // release the queue flag.
            _client.UploadStringCompleted += Client_UploadStringCompleted;
            _client.DownloadStringCompleted += Client_DownloadStringCompleted;
        }

        /// <summary>
        /// Cancels a queued or running FacebookWorkItem. Note, a running
        /// item is aborted, and completes with the error that gives
        /// </summary>
        /// <param name="item">Item to cancel</param>
        public static void Cancel(FacebookWorkItem item)
        {
            lock (_queue)
            {
                // Only waiting items can be removed. The item currently running has already left the
                // list.
                for (int i = 0; i < _queue.Count; i++)
                {
                    var queuedItem = _queue[i];
                    if (queuedItem == item)
                    {
                        // The item is removed before Completed runs, so a callback that queues new
                        // work cannot pick up the cancelled item.
                        _queue.RemoveAt(i);

                        // We need to raise the event indicating the items should be "Complete"
                        if (item.Completed != null)
                        {
                            // Save the item result to null
                            queuedItem.Result = null;

                            // Process items result to FacebookException if needed
                            ProcessErrorResponse(item);

                            // Result is null, so ProcessErrorResponse adds no error. The callback sees
                            // neither a result nor, unless it was already set, an error.
                            item.Completed(item);
                        }
                        // Returning here means the running item is only looked at when the item was
                        // not found in the queue.
                        return;
                    }
                }

                // One item runs at a time: an upload on its own request, a Get or Post on the one web
                // client
                if (_running.Item == item)
                {
                    if (_running.Request != null)
                    {
                        _running.Request.Abort();
                    }
                    else
                    {
                        _client.CancelAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Queues a photo upload, with an optional caption
        /// </summary>
        /// <param name="mimeType">Only needed on Png images</param>
        public static FacebookWorkItem UploadPhoto(string accessToken, MimeType mimeType, byte[] photoData, string caption, Action<FacebookWorkItem> completed)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            // Facebook receives the caption as the "message" field. An empty caption leaves the
            // field out.
            if (!string.IsNullOrEmpty(caption))
            {
                parameters.Add("message", caption);
            }

            // The access token travels separately from the parameters and is always written as the
            // first form part.
            return QueueFileUpload(PostPhotoUri, accessToken, mimeType, photoData, completed, parameters);
        }

        /// <summary>
        /// Queues a file upload, where content is the bytes to upload.
        /// </summary>
        /// <param name="uri">Uri to POST the data to</param>
        /// <param name="mimeType">Enum representing contenttype of the data</param>
        /// <param name="data">Bytes to upload</param>
        /// <param name="completed">Delegate method to be called when request has finished</param>
        /// <param name="parameters">Post parameters to be added in the byte stream</param>
        public static FacebookWorkItem QueueFileUpload(Uri uri, string accessToken, MimeType mimeType, byte[] data, Action<FacebookWorkItem> completed, Dictionary<string, string> parameters = null)
        {
            // The item is returned at once, and the same instance is later handed to Cancel and to
            // Completed.
            var item = new FacebookWorkItem()
            {
                TaskType = TaskType.FileUpload,
                Uri = uri,
                PostData = data,
                MimeType = mimeType,
                AccessToken = accessToken,
                Parameters = parameters,
                Completed = completed
            };

            // Add may start the upload right away when the queue is idle.
            Add(item);
            return item;
        }

        /// <summary>
        /// Get the Uri to login. Returns - FacebookLoginUrl + AppId 
        /// and Permission
        /// </summary>
        public static Uri LoginUri
        {
            get
            {
                // Without AppId the client_id query value would be empty, so reading the property
                // throws before any URI is built.
                if (string.IsNullOrEmpty(AppId))
                {
                    throw new ArgumentException("AppId null or empty.");
                }

                // This permission is needed in order to publish 
                // wall messages on fb
                const string permissions = "publish_stream,user_photos";

                // Facebook returns the token to this page after login.
                const string redirect = "http://www.facebook.com/connect/login_success.html";

                // The values are inserted without URL encoding. The commas in the scope and the
                // redirect's slashes and colon go into the query as they are.
                return new Uri(
                    string.Format("{0}?scope={1}&response_type=token&display=touch&client_id={2}&redirect_uri={3}",
                    LoginDialogUrl, permissions, AppId, redirect));
            }
        }

        /// <summary>
        /// Address of Facebook's login dialog; settable so a caller can point it elsewhere
        /// </summary>
        public static string LoginDialogUrl { get; set; } = "https://www.facebook.com/dialog/oauth";

        /// <summary>
        /// Uri used by Facebook to post a photo, to the album of whoever owns the access token;
        /// settable so a caller can point it elsewhere
        /// </summary>
        public static Uri PostPhotoUri { get; set; } = new Uri("https://graph.facebook.com/me/photos", UriKind.Absolute);

        /// <summary>
        /// Global event handler for the _client class - resets the flag that is used
        /// to keep track of the current process
        /// </summary>
        private static void Client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // A UserState that is not a FacebookWorkItem gives a null item, and reading Completed
            // then throws.
            var item = e.UserState as FacebookWorkItem;
            if (item.Completed != null)
            {
                // e.Result throws when the call failed or was cancelled. The catch turns that into
                // the item's error.
                try
                {
                    item.Result = e.Result;
                    item.Error = e.Error;
                }
                catch (Exception ex)
                {
                    item.Error = ex;
                }

                ProcessErrorResponse(item);

                item.Completed(item);
            }

            // The flag is cleared even without a Completed callback, so later items still run.
            ProcessNextRequest();
        }

        /// <summary>
        /// Global event handler for the _client class - resets the flag that is used
        /// to keep track of the current process
        /// </summary>
        private static void Client_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            // Post items started by ProcessRequestIfPossible complete here.
            var item = e.UserState as FacebookWorkItem;
            if (item.Completed != null)
            {
                // e.Result throws on failure or cancellation, so the exception is kept as the
                // item's error.
                try
                {
                    item.Result = e.Result;
                    item.Error = e.Error;
                }
                catch (Exception ex)
                {
                    item.Error = ex;
                }

                ProcessErrorResponse(item);

                item.Completed(item);
            }

            // Clearing the flag before the call lets the next queued item start.
            ProcessNextRequest();
        }

        /// <summary>
        /// Add a new request to an internal queue, and starts the process if
        /// its possible (see ProcessRequestIfPossible)
        /// </summary>
        /// <param name="item"></param>
        private static void Add(FacebookWorkItem item)
        {
            lock (_queue)
            {
                _queue.Add(item);
                ProcessRequestIfPossible();
            }
        }

        /// <summary>
        /// Converts a result string to a Facebookexception, if the resultstring
        /// is serializable as a FacebookErrorInfo
        /// </summary>
        /// <param name="item"></param>
        private static void ProcessErrorResponse(FacebookWorkItem item)
        {
            // A parsed error reply only replaces Error when no transport error exists. JSON with
            // an "error" object becomes a FacebookException carrying that object's type and
            // message.
            if (item.Error == null && !string.IsNullOrEmpty(item.Result))
            {
                var result = ObjectSerializer.Deserialize<FacebookErrorInfo>(item.Result);
                if (result != null && result.Error != null)
                {
                    item.Error = new FacebookException(result.Error.Type, result.Error.Message);
                }
            }
        }

        /// <summary>
        /// Clears the flag under the lock of _queue and starts the next queued item, if any
        /// </summary>
        private static void ProcessNextRequest()
        {
            lock (_queue)
            {
                _isProcessingRequest = false;
                ProcessRequestIfPossible();
            }
        }

        /// <summary>
        /// Main engine of this class. As long as there is a current process, it 
        /// will not try to start another process. When a process is done, the
        /// next process will be started if the queue isn't empty. Callers hold
        /// the lock of _queue
        /// </summary>
        private static void ProcessRequestIfPossible()
        {
            // The flag makes requests run strictly one at a time across uploads, Get and Post
            // items.
            if (!_isProcessingRequest)
            {
                if (_queue.Count == 0)
                {
                    // Queue is empty, set _isProcessingRequest to false
                    _isProcessingRequest = false;
                    return;
                }
                _isProcessingRequest = true;

                // The queue works first in, first out. Once the item is removed here, Cancel finds
                // it only as the running item.
                FacebookWorkItem item = _queue[0];
                _queue.RemoveAt(0);
                _running = new HttpWebRequestData() { Item = item };

                switch (item.TaskType)
                {
                    case TaskType.FileUpload:

                        WebRequest request = WebRequest.Create(item.Uri);
                        request.Method = "POST";
                        request.ContentType = string.Format("multipart/form-data; boundary={0}", Boundary);

                        var data = _running;
                        data.Request = request;
                        data.Item = item;

                        // Start the asynchronous get request
                        request.BeginGetRequestStream(BeginRequest, data);
                        break;

                    case TaskType.Get:
                        // The query is the original address plus "?" and the encoded fields. If
                        // OriginalString already has a query, the result has two "?" characters.
                        _client.DownloadStringAsync(new Uri(
                        string.Format("{0}?{1}", item.Uri.OriginalString, GetUrlEncodedData(item.AccessToken, item.Parameters))), item);
                        break;

                    case TaskType.Post:
                        // The fields are sent as the string body of a POST on the shared client,
                        // and completion arrives in Client_UploadStringCompleted.
                        _client.UploadStringAsync(item.Uri, "POST", GetUrlEncodedData(item.AccessToken, item.Parameters), item);
                        break;
                    default:
                        throw new ArgumentException("Unknown task type: " + item.TaskType);
                }
            }
        }

        /// <summary>
        /// Converts from MimeType to string in a type safe way
        /// </summary>
        /// <param name="mimeType"></param>
        private static string GetMimeTypeString(MimeType mimeType)
        {
            switch (mimeType)
            {
                case MimeType.Jpeg:
                    return "image/jpeg";
                case MimeType.Png:
                    return "image/png";
                default:
                    // Values other than Jpeg and Png give an empty Content-Type value in the file
                    // part.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Create raw bytes with data needed in a post
        /// </summary>
        private static byte[] CreatePostData(byte[] data, MimeType mimeType, string accessToken, Dictionary<string, string> parameters)
        {
            StringBuilder builder = new StringBuilder();

            // Placing access token first, it will not update unless you use ?signed_request=XXX
            builder.Append("--").Append(Boundary).Append("\r\n");
            // The token is written raw and unencoded as its own form field, ahead of all other
            // parameters.
            builder.Append("Content-Disposition: form-data; name=\"").Append("access_token").Append("\"");
            builder.Append("\r\n");
            builder.Append("\r\n");
            builder.Append(accessToken);
            builder.Append("\r\n");

            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> kvp in parameters)
                {
                    builder.Append("--").Append(Boundary).Append("\r\n");
                    builder.Append("Content-Disposition: form-data; name=\"").Append(kvp.Key).Append("\"");
                    builder.Append("\r\n");
                    builder.Append("\r\n");
                    builder.Append(kvp.Value);
                    builder.Append("\r\n");
                }
            }

            builder.Append("--").Append(Boundary).Append("\r\n");
            // This part has no name attribute, only a placeholder filename.
            builder.Append("Content-Disposition: form-data; filename=\"dummyFileName.dat\"").Append("\r\n");
            builder.Append("Content-Type: ").Append(GetMimeTypeString(mimeType)).Append("\r\n").Append("\r\n");

            // Image is in the middle
            byte[] postfix = Encoding.UTF8.GetBytes("\r\n--" + Boundary + "--\r\n");
            byte[] header = Encoding.UTF8.GetBytes(builder.ToString());

            // The capacity equals the exact total length, so GetBuffer returns only written bytes.
            // For example, 300 + 40000 + 31 gives 40331.
            using (MemoryStream stream = new MemoryStream(header.Length + data.Length + postfix.Length))
            {
                stream.Write(header, 0, header.Length);
                stream.Write(data, 0, data.Length);
                stream.Write(postfix, 0, postfix.Length);
                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Encoded the data using url codes (%20 etc.). The result of this
        /// can be used in a POST or GET request
        /// </summary>
        private static string GetUrlEncodedData(string accessToken, Dictionary<string, string> parameters = null)
        {
            StringBuilder builder = new StringBuilder();
            if (!string.IsNullOrEmpty(accessToken))
            {
                // The token is added without URL encoding, while the parameters below are encoded.
                builder.Append("access_token");
                builder.Append("=");
                builder.Append(accessToken);
                builder.Append("&");
            }

            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> kvp in parameters)
                {
                    // Each pair ends with "&", so a trailing "&" always remains and is removed
                    // below.
                    builder.Append(HttpUtility.UrlEncode(kvp.Key));
                    builder.Append("=");
                    builder.Append(HttpUtility.UrlEncode(kvp.Value));
                    builder.Append("&");
                }
            }

            // Remove any trailing & signs, since it's not correct to have that
            // in an url
            if (builder.Length > 0)
            {
                // Removes the last "&". For example, "access_token=t&message=hi&" becomes
                // "access_token=t&message=hi". An empty builder stays empty.
                builder.Remove(builder.Length - 1, 1);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Starts the actual POST request in the file request queue
        /// </summary>
        private static void BeginRequest(IAsyncResult ar)
        {
            // AsyncState is always the HttpWebRequestData set when the request was started.
            var data = (HttpWebRequestData)ar.AsyncState;
            var item = (FacebookWorkItem)data.Item;

            // Create the data that shall be written in to the stream
            byte[] bytes = CreatePostData(item.PostData, item.MimeType, item.AccessToken, item.Parameters);

            // write the data to the existing stream
            try
            {
                using (Stream stream = data.Request.EndGetRequestStream(ar))
                {
                    // Write the data to the requeststream
                    stream.Write(bytes, 0, bytes.Length);
                    // The body must be fully written and closed before asking for the response.
                    stream.Close();
                }

                // Ask server for a respone - passes along the state again to get the information on what to do in the response
                data.Request.BeginGetResponse(BeginResponse, data);
            }
            catch (WebException we)
            {
                // No connection, so no response will come: the item completes with the error here
                item.Error = new FacebookException("Server", "An exception occured while sending data. Look at innerexception for details", we);
                if (item.Completed != null)
                {
                    item.Completed(item);
                }

                ProcessNextRequest();
            }
        }

        /// <summary>
        /// Handles the response from the file upload request
        /// </summary>
        private static void BeginResponse(IAsyncResult ar)
        {
            // The data that was passed along
            var data = (HttpWebRequestData)ar.AsyncState;

            // Prepare to handle the response
            string result = null;
            // A WebException, an IOException (the connection broke while the answer was read)
            // and a SecurityException are wrapped here.
            Exception exception = null;
            try
            {
                // Handle the respone
                using (WebResponse response = data.Request.EndGetResponse(ar))
                {
                    using (Stream s = response.GetResponseStream())
                    {
                        // Get the contents in bytes; a response stream has no Length, so it is
                        // copied to its end.
                        var copy = new MemoryStream();
                        s.CopyTo(copy);
                        byte[] bytes = copy.ToArray();

                        // convert the bytes to a string, since this uses UTF8 encoding this can not
                        // always be assumed to be the encoding used by server
                        result = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);

                        s.Close();
                    }

                    response.Close();
                }
            }
            catch (Exception e) when (e is WebException || e is IOException)
            {
                // Some error occured with trying to communicatate with the server
                exception = new FacebookException("Server", "An unknown exception occured. Look at innerexception for details", e);
            }
            catch (SecurityException se)
            {
                // The server refused access to the requested data
                exception = new FacebookException("Security", "An exception occured while downloading data. Look at innerexception for details", se);
            }

            // Go back to the calling thread to handle completion of item
            var item = (FacebookWorkItem)data.Item;
            // This runs on the request callback thread, not on the caller's thread.
            if (item.Completed != null)
            {
                item.Result = result;
                item.Error = exception;

                // Process result if needed
                ProcessErrorResponse(item);

                item.Completed(item);

            }

            // Clearing the flag lets the next queued item start.
            ProcessNextRequest();
        }
    }
}
