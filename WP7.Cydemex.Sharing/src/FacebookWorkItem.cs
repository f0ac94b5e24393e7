using System;
using System.Collections.Generic;

namespace WP7.Cydemex.Sharing
{
    /// <summary>
    /// Class used as part of the queueing system in FacebookApi to register
    /// changes to the media stream at Facebook
    /// </summary>
    public class FacebookWorkItem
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
        /// Access token that needs to be included. Note, it's to be expected
        /// that you have a valid access token, that hasn't expired
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// Bytes that shall be sent
        /// </summary>
        public byte[] PostData { get; set; }

        /// <summary>
        /// Enum describing what the bytes represents, so the get request
        /// can create the file post request correctly
        /// </summary>
        public MimeType MimeType { get; set; }

        /// <summary>
        /// Additional parameters that needs to be included
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; }

        /// <summary>
        /// Delegate method that is called, as soon as the post request is completed, 
        /// no matter if the request succeded or not
        /// </summary>
        public Action<FacebookWorkItem> Completed { get; set; }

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
