using System;
using System.Collections.Generic;

namespace WP7.Cydemex.Sharing
{
    /// <summary>
    /// Class used as part of the queueing system in TwitterApi to register
    /// changes to the media stream at Twitter
    /// </summary>
    public class TwitterWorkItem
    {
        /// <summary>
        /// Enum describing what type of task to run when this workitem is about
        /// to be processed
        /// </summary>
        public TaskType TaskType { get; set; }

        /// <summary>
        /// Uri to connect to when processing this workitem
        /// </summary>
        public Uri Uri { get; set; }

        /// <summary>
        /// Bytes that shall be sent
        /// </summary>
        public byte[] PostData { get; set; }

        /// <summary>
        /// Enum describing what the bytes represents, so the get request
        /// knows how to process the bytes
        /// </summary>
        public MimeType MimeType { get; set; }

        /// <summary>
        /// Additional parameters that needs to be included. Keep in mind that
        /// Twitter DOES NOT use 0auth, so all info needs to be passed along as
        /// plaintext here
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; }

        /// <summary>
        /// Delegate method that is called, as soon as the post request is completed, 
        /// no matter if the request succeded or not
        /// </summary>
        public Action<TwitterWorkItem> Completed { get; set; }

        /// <summary>
        /// Output of the request - remember to check if Result is null -
        /// that is a sign of a server error, in which you can find Error-
        /// object
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// Exception - only set if an exception occured parsing the
        /// response or just failure of the remote server
        /// </summary>
        public Exception Error { get; set; }
    }
}
