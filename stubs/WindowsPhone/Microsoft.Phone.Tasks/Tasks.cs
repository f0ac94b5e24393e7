// Stand-in of the phone's launchers and choosers: Show hands the request to the host, or prints it when no host takes it.
using System.IO;

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult
    {
        None,
        OK,
        Cancel
    }

    public enum MarketplaceContentType
    {
        Applications = 1,
        Music = 2
    }

    /// <summary>
    /// Where a task's Show goes: the host subscribes and answers a chooser by its Complete method.
    /// </summary>
    public static class TaskHost
    {
        public static event Action<object> Shown;

        /// <summary>
        /// True when a host took the request.
        /// </summary>
        internal static bool Show(object task, string request)
        {
            if (Shown != null)
            {
                Shown(task);
                return true;
            }

            Console.WriteLine("{0}: {1}", task.GetType().Name, request);
            return false;
        }
    }

    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs()
        {
        }

        public TaskEventArgs(TaskResult taskResult)
        {
            TaskResult = taskResult;
        }

        public TaskResult TaskResult { get; set; }

        public Exception Error { get; set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public PhotoResult()
        {
        }

        public PhotoResult(TaskResult taskResult) : base(taskResult)
        {
        }

        public Stream ChosenPhoto { get; set; }

        public string OriginalFileName { get; set; }
    }

    public class PhotoChooserTask
    {
        public bool ShowCamera { get; set; }

        public event EventHandler<PhotoResult> Completed;

        /// <summary>
        /// With no host to choose, the user is taken to have backed out (Cancel).
        /// </summary>
        public void Show()
        {
            if (!TaskHost.Show(this, "choose a photo"))
            {
                Complete(new PhotoResult(TaskResult.Cancel));
            }
        }

        public void Complete(PhotoResult result)
        {
            if (Completed != null)
            {
                Completed(this, result);
            }
        }
    }

    public class EmailComposeTask
    {
        public string To { get; set; }

        public string Cc { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            TaskHost.Show(this, string.Format("to {0}, subject \"{1}\"\n{2}", To, Subject, Body));
        }
    }

    public class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }

        public string ContentIdentifier { get; set; }

        public void Show()
        {
            TaskHost.Show(this, string.Format("{0} {1}", ContentType, ContentIdentifier ?? "(this application)"));
        }
    }

    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            TaskHost.Show(this, Convert.ToString(Uri));
        }
    }
}
