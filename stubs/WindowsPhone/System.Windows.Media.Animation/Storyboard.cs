// Stand-in of Silverlight for Windows Phone: a storyboard knows whether it runs; nothing is animated, so a begun storyboard completes at once.
using System.Windows.Threading;

namespace System.Windows.Media.Animation
{
    public enum ClockState
    {
        Active,
        Filling,
        Stopped
    }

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
        private ClockState _state = ClockState.Stopped;

        public ClockState GetCurrentState()
        {
            return _state;
        }

        /// <summary>
        /// Completed follows on the dispatcher, as after a run of no length.
        /// </summary>
        public void Begin()
        {
            _state = ClockState.Active;
            Dispatcher.BeginInvoke(() =>
            {
                if (_state == ClockState.Active)
                {
                    _state = ClockState.Filling;
                    RaiseCompleted();
                }
            });
        }

        public void Stop()
        {
            _state = ClockState.Stopped;
        }
    }
}
