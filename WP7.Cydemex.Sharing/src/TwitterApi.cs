using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using WP7.Cydemex.Sharing.Objects;

namespace WP7.Cydemex.Sharing
{
    /// <summary>
    /// Classes and methods used to upload or get data from
    /// or to Twitter
    /// </summary>
    public class TwitterApi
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
        /// Current queue of tasks for the TwitterApi class; its lock guards it, the flag and the
        /// running item, since requests complete on other threads
        /// </summary>
        private static List<TwitterWorkItem> _queue = new List<TwitterWorkItem>();
        /// <summary>
        /// The item started last, with its upload request (none for Get and Post items)
        /// </summary>
        private static HttpWebRequestData _running = new HttpWebRequestData();
        /// <summary>
        /// The webclient handling HttpPost and HttpGet
        /// </summary>
        private static WebClient _client = new WebClient();

        /// <summary>
        /// Get and set the AppId
        /// </summary>
        public static string AppId { get; set; }

        /// <summary>
        /// Constructor, initializing the WebClient.
        /// </summary>
        static TwitterApi()
        {
            // Both handlers share the single static client, so every Get or Post item finishes
            // through one of these two handlers, which release the queue flag.
            _client.UploadStringCompleted += Client_UploadStringCompleted;
            _client.DownloadStringCompleted += Client_DownloadStringCompleted;
        }

        /// <summary>
        /// Cancels a queued or running TwitterWorkItem. Note, a running
        /// item is aborted, and completes with the error that gives
        /// </summary>
        /// <param name="item">Item to cancel</param>
        public static void Cancel(TwitterWorkItem item)
        {
            lock (_queue)
            {
                // Only items still waiting are found here. An item already taken off the queue by
                // ProcessRequestIfPossible is never in this list.
                for (int i = 0; i < _queue.Count; i++)
                {
                    var queuedItem = _queue[i];
                    if (queuedItem == item)
                    {
                        // The item is removed before Completed runs, so a callback that queues new
                        // work cannot see the cancelled item again.
                        _queue.RemoveAt(i);

                        // We need to raise the event indicating the items should be "Complete"
                        if (item.Completed != null)
                        {
                            // Save the item result to null
                            queuedItem.Result = null;

                            // Process items result to TwitterException if needed
                            ProcessErrorResponse(item);

                            // Result is null, so ProcessErrorResponse leaves Error as it was. The
                            // callback gets no result and, unless Error was already set, no error.
                            item.Completed(item);
                        }
                        // A match returns here, so the running item is only looked at when the item
                        // was not queued.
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
        /// Queues a photo upload, with an optional message
        /// </summary>
        /// <param name="mimeType"> Only needs to be given on non-jpeg images, when using .jpeg doesn't include </param>
        /// <param name="photoData"></param>
        /// <param name="message"></param>
        /// <param name="completed"></param>
        public static TwitterWorkItem UploadPhoto(string username, string password, MimeType mimeType, byte[] photoData, string message, Action<TwitterWorkItem> completed)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("username", username);
            parameters.Add("password", password);

            // An empty or null message adds no form field at all, so the multipart body then
            // carries only the credentials and the file.
            if (!string.IsNullOrEmpty(message))
            {
                parameters.Add("message", message);
            }

            // The credentials travel as plain form fields in the multipart body, next to the file
            // part.
            return QueueFileUpload(PostPhotoUri, mimeType, photoData, completed, parameters);
        }

        /// <summary>
        /// Queues a file upload, where content is the bytes to upload.
        /// </summary>
        /// <param name="uri">Uri to POST the data to</param>
        /// <param name="mimeType">Enum representing contenttype of the data</param>
        /// <param name="data">Bytes to upload</param>
        /// <param name="completed">Delegate method to be called when request has finished</param>
        /// <param name="parameters">Post parameters to be added in the byte stream</param>
        public static TwitterWorkItem QueueFileUpload(Uri uri, MimeType mimeType, byte[] data, Action<TwitterWorkItem> completed, Dictionary<string, string> parameters = null)
        {
            // The item is returned to the caller before the upload finishes, and the same instance
            // is later passed to Cancel and to Completed.
            var item = new TwitterWorkItem()
            {
                TaskType = TaskType.FileUpload,
                Uri = uri,
                PostData = data,
                MimeType = mimeType,
                Parameters = parameters,
                Completed = completed
            };

            // If nothing else is running, Add starts the upload at once on this call. Otherwise
            // the item waits behind the ones already queued.
            Add(item);
            return item;
        }

        /// <summary>
        /// Uri used to post a photo; settable so a caller can point it elsewhere
        /// </summary>
        public static Uri PostPhotoUri { get; set; } = new Uri("https://twitpic.com/api/uploadAndPost", UriKind.Absolute);

        /// <summary>
        /// Global event handler for the _client class - resets the flag that is used
        /// to keep track of the current process
        /// </summary>
        private static void Client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // If UserState is not a TwitterWorkItem, item is null and reading Completed throws.
            var item = e.UserState as TwitterWorkItem;
            if (item.Completed != null)
            {
                // Reading e.Result throws when the operation failed or was cancelled, so the catch
                // records that exception as the item's error.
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

            // The flag is cleared even when nobody listens for Completed, otherwise the queue
            // would stall for good.
            ProcessNextRequest();
        }

        /// <summary>
        /// Global event handler for the _client class - resets the flag that is used
        /// to keep track of the current process
        /// </summary>
        private static void Client_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            var item = e.UserState as TwitterWorkItem;
            if (item.Completed != null)
            {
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

            ProcessNextRequest();
        }

        /// <summary>
        /// Add a new request to an internal queue, and starts the process if
        /// its possible (see ProcessRequestIfPossible)
        /// </summary>
        /// <param name="item"></param>
        private static void Add(TwitterWorkItem item)
        {
            lock (_queue)
            {
                _queue.Add(item);
                ProcessRequestIfPossible();
            }
        }

        /// <summary>
        /// Converts a result string to a TwitterException, if the resultstring
        /// is serializable as a TwitterResponse containing an error
        /// </summary>
        /// <param name="item"></param>
        private static void ProcessErrorResponse(TwitterWorkItem item)
        {
            // A parsed error reply only replaces Error when no transport error exists. A non-empty
            // Result with an "err" element then becomes a TwitterException.
            if (item.Error == null && !string.IsNullOrEmpty(item.Result))
            {
                var result = ObjectSerializer.Deserialize<TwitterResponse>(item.Result);
                if (result != null && result.Error != null)
                {
                    item.Error = new TwitterException(result.Error.Code, result.Error.Message);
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
            // The flag makes uploads run strictly one at a time: the next item starts only after a
            // completion handler clears it.
            if (!_isProcessingRequest)
            {
                if (_queue.Count == 0)
                {
                    // Queue is empty, set _isProcessingRequest to false
                    _isProcessingRequest = false;
                    return;
                }
                _isProcessingRequest = true;

                // The queue works first in, first out. The item leaves the queue here, so from
                // this point Cancel can no longer remove it.
                TwitterWorkItem item = _queue[0];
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

                    // Get and Post leave the flag set and start no request. Nothing completes
                    // them, so every item queued after them stays waiting.
                    case TaskType.Get:
                        break;

                    case TaskType.Post:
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
                    // Any other enum value gives an empty Content-Type value in the file part.
                    return string.Empty;
            }
        }

        private static byte[] CreatePostData(byte[] data, MimeType mimeType, Dictionary<string, string> parameters)
        {
            StringBuilder builder = new StringBuilder();

            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> kvp in parameters)
                {
                    // Each field part is "--boundary", a Content-Disposition line, a blank line,
                    // the value and CRLF. Values are written raw, so a value that contains the
                    // boundary text would split the body.
                    builder.Append("--").Append(Boundary).Append("\r\n");
                    builder.Append("Content-Disposition: form-data; name=\"").Append(kvp.Key).Append("\"");
                    builder.Append("\r\n");
                    builder.Append("\r\n");
                    builder.Append(kvp.Value);
                    builder.Append("\r\n");
                }
            }

            builder.Append("--").Append(Boundary).Append("\r\n");
            // Twitpic expects the file in the field named "media". The filename is a fixed
            // placeholder.
            builder.Append("Content-Disposition: form-data; name=\"media\"; filename=\"dummyFileName.dat\"").Append("\r\n");
            builder.Append("Content-Type: ").Append(GetMimeTypeString(mimeType)).Append("\r\n").Append("\r\n");

            // Image is in the middle
            byte[] postfix = Encoding.UTF8.GetBytes("\r\n--" + Boundary + "--\r\n");
            byte[] header = Encoding.UTF8.GetBytes(builder.ToString());

            // The stream is sized exactly to header plus image plus closing boundary. For example,
            // 200 + 50000 + 31 bytes gives 50231, so GetBuffer returns no unused tail.
            using (MemoryStream stream = new MemoryStream(header.Length + data.Length + postfix.Length))
            {
                stream.Write(header, 0, header.Length);
                stream.Write(data, 0, data.Length);
                stream.Write(postfix, 0, postfix.Length);
                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// Starts the actual POST request in the file request queue
        /// </summary>
        private static void BeginRequest(IAsyncResult ar)
        {
            // AsyncState is the HttpWebRequestData passed to BeginGetRequestStream, so these casts
            // hold for every request this class starts.
            var data = (HttpWebRequestData)ar.AsyncState;
            var item = (TwitterWorkItem)data.Item;

            // Create the data that shall be written in to the stream
            byte[] bytes = CreatePostData(item.PostData, item.MimeType, item.Parameters);

            // write the data to the existing stream
            try
            {
                using (Stream stream = data.Request.EndGetRequestStream(ar))
                {
                    // Write the data to the requeststream
                    stream.Write(bytes, 0, bytes.Length);
                    // The body must be fully written and the stream closed before BeginGetResponse, or
                    // the request is not sent.
                    stream.Close();
                }

                // Ask server for a respone - passes along the state again to get the information on what to do in the response
                data.Request.BeginGetResponse(BeginResponse, data);
            }
            catch (Exception e)
            {
                // No connection, so no response will come: the item completes with the error here
                item.Error = e;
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
            // The catch takes every exception type, so any failure reaches the item as Error
            // instead of ending the callback chain.
            Exception ex = null;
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
            catch (Exception e)
            {
                // Any exception is passed on to the item as its error
                ex = e;
            }

            // Go back to the calling thread to handle completion of item
            var item = (TwitterWorkItem)data.Item;
            // This runs on the web request's callback thread, not the thread that queued the item.
            if (item.Completed != null)
            {
                item.Result = result;
                item.Error = ex;

                // Process result if needed
                ProcessErrorResponse(item);

                item.Completed(item);

            }

            // Whatever happened above, the flag is cleared and the next queued upload starts.
            ProcessNextRequest();
        }
    }
}
