// Stand-in of Silverlight for Windows Phone: the UI thread's Dispatcher is one queue that the host pumps.
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherOperation
    {
    }

    public partial class Dispatcher
    {
        private static Dispatcher _main;
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly Thread _thread;

        private Dispatcher(Thread thread)
        {
            _thread = thread;
        }

        /// <summary>
        /// The UI thread's dispatcher: made on the thread that creates the Application (or, with no
        /// application, on the first thread that asks).
        /// </summary>
        public static Dispatcher Main
        {
            get
            {
                if (_main == null)
                {
                    _main = new Dispatcher(Thread.CurrentThread);
                }

                return _main;
            }
        }

        /// <summary>
        /// Makes the calling thread the UI thread, with an empty queue.
        /// </summary>
        public static void Reset()
        {
            _main = new Dispatcher(Thread.CurrentThread);
        }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == _thread;
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            lock (_queue)
            {
                _queue.Enqueue(a);
                Monitor.PulseAll(_queue);
            }

            return new DispatcherOperation();
        }

        /// <summary>
        /// Pumps the queue, waiting for work from other threads, until the condition holds or the
        /// timeout passes; returns the condition.
        /// </summary>
        public bool PumpUntil(Func<bool> condition, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;

            while (!condition())
            {
                TimeSpan left = end - DateTime.UtcNow;

                if (left <= TimeSpan.Zero)
                {
                    return false;
                }

                Action next = Dequeue(Math.Min(50, (int)left.TotalMilliseconds));

                if (next != null)
                {
                    Run(next);
                }

                TimerTick();
            }

            return true;
        }

        /// <summary>
        /// An exception that escapes a queued action goes to the application's UnhandledException,
        /// as on the phone; unhandled there, it ends the program.
        /// </summary>
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                if (Application.Current == null || !Application.Current.RaiseUnhandledException(ex))
                {
                    throw;
                }
            }
        }

        private int QueueLength
        {
            get
            {
                lock (_queue)
                {
                    return _queue.Count;
                }
            }
        }

        private Action Dequeue(int waitMilliseconds)
        {
            lock (_queue)
            {
                if (_queue.Count == 0 && waitMilliseconds > 0)
                {
                    Monitor.Wait(_queue, waitMilliseconds);
                }

                return _queue.Count > 0 ? _queue.Dequeue() : null;
            }
        }

        partial void TimerTick();
    }
}
