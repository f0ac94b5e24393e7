// Stand-in of Silverlight for Windows Phone: a storyboard knows whether it runs; nothing is animated, so a begun storyboard completes at once.
using System.Windows.Threading;

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        public event EventHandler Completed;

        protected void RaiseCompleted()
        {
            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }
    }

    public class Storyboard : Timeline
    {
        private bool _running;

        /// <summary>
        /// Completed follows on the dispatcher, as after a run of no length.
        /// </summary>
        public void Begin()
        {
            _running = true;
            Dispatcher.BeginInvoke(() =>
            {
                if (_running)
                {
                    _running = false;
                    RaiseCompleted();
                }
            });
        }

        public void Stop()
        {
            _running = false;
        }
    }
}
