// Stand-in of Silverlight for Windows Phone: a timer on the UI thread's queue; the pump enqueues its Tick when due.
using System.Collections.Generic;

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        private DateTime _due;

        public TimeSpan Interval { get; set; }

        public bool IsEnabled { get; private set; }

        public event EventHandler Tick;

        /// <summary>
        /// Ticks come only while the host runs Dispatcher.PumpUntil, which checks the timers after
        /// each wait of up to 50 ms. A Silverlight DispatcherTimer ticks from the UI thread's own
        /// message loop.
        /// </summary>
        public void Start()
        {
            _due = DateTime.UtcNow + Interval;
            IsEnabled = true;
            Dispatcher.Main.AddTimer(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            Dispatcher.Main.RemoveTimer(this);
        }

        /// <summary>
        /// When due, queues one Tick and sets the next due time.
        /// </summary>
        internal void EnqueueIfDue(Dispatcher dispatcher, DateTime now)
        {
            if (now < _due)
            {
                return;
            }

            _due = now + Interval;
            dispatcher.BeginInvoke(() =>
            {
                if (IsEnabled && Tick != null)
                {
                    Tick(this, EventArgs.Empty);
                }
            });
        }
    }

    public partial class Dispatcher
    {
        private readonly List<DispatcherTimer> _timers = new List<DispatcherTimer>();

        /// <summary>
        /// Nothing queued and no timer running.
        /// </summary>
        public bool IsIdle
        {
            get
            {
                lock (_timers)
                {
                    return _timers.Count == 0 && QueueLength == 0;
                }
            }
        }

        internal void AddTimer(DispatcherTimer timer)
        {
            lock (_timers)
            {
                if (!_timers.Contains(timer))
                {
                    _timers.Add(timer);
                }
            }
        }

        internal void RemoveTimer(DispatcherTimer timer)
        {
            lock (_timers)
            {
                _timers.Remove(timer);
            }
        }

        partial void TimerTick()
        {
            DateTime now = DateTime.UtcNow;
            List<DispatcherTimer> timers;

            lock (_timers)
            {
                timers = new List<DispatcherTimer>(_timers);
            }

            timers.ForEach(timer => timer.EnqueueIfDue(this, now));
        }
    }
}
