using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace WP7.Cydemex.Imaging.Effects
{
    /// <summary>
    /// Base of every effect: Apply runs Initialize then Execute on Source in place. A sub-effect
    /// (made with a master) reports its 0..100 progress inside the master's [begin, end], takes the
    /// master's PreviewScale and stops when the master is aborted.
    /// </summary>
    public abstract class BaseEffect
    {
        private readonly BaseEffect _master;
        private readonly int _progressBegin;
        private readonly int _progressEnd;
        private volatile bool _cancelled;

        public BaseEffect()
        {
            PreviewScale = 1.0;
        }

        public BaseEffect(WriteableBitmap bitmap)
            : this()
        {
            Source = bitmap;
        }

        protected BaseEffect(BaseEffect master, WriteableBitmap bitmap, int progressBegin, int progressEnd)
            : this(bitmap)
        {
            _master = master;
            _progressBegin = progressBegin;
            _progressEnd = progressEnd;
            PreviewScale = master.PreviewScale;
        }

        #region Events

        public event EventHandler<EffectProcessStartedEventArgs> EffectStarted;
        public event EventHandler<EffectProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<EffectProcessCompletedEventArgs> EffectCompleted;

        #endregion

        #region Properties

        public WriteableBitmap Source { get; set; }

        /// <summary>
        /// Size of the bitmap worked on against the full photo (1 for the full render); effects
        /// scale their pixel radii by it.
        /// </summary>
        public double PreviewScale { get; set; }

        public string Name
        {
            get { return GetType().Name; }
        }

        public EffectCategory Category
        {
            get { return Attribute.Category; }
        }

        public bool Configurable
        {
            get { return Attribute.Configurable; }
        }

        protected bool Cancelled
        {
            get { return _cancelled || (_master != null && _master.Cancelled); }
        }

        protected int SourceWidth
        {
            get { return Source.PixelWidth; }
        }

        protected int SourceHeight
        {
            get { return Source.PixelHeight; }
        }

        private EffectCategoryAttribute Attribute
        {
            get { return GetType().GetCustomAttribute<EffectCategoryAttribute>() ?? new EffectCategoryAttribute(); }
        }

        #endregion

        #region Methods

        protected virtual void Initialize()
        {
        }

        protected virtual void Execute()
        {
        }

        /// <summary>
        /// Runs the effect on the calling thread and returns Source, changed in place.
        /// </summary>
        public WriteableBitmap Apply()
        {
            Initialize();
            Execute();
            return Source;
        }

        /// <summary>
        /// Initializes on the calling thread (the UI thread) and executes on a worker. The events
        /// come on the UI thread; a failed run completes as cancelled with its Error.
        /// </summary>
        public void ApplyAsync()
        {
            // The UI thread's dispatcher is made here if no one asked yet, not on the worker.
            Deployment.Current.Dispatcher.CheckAccess();
            Stopwatch watch = Stopwatch.StartNew();
            _cancelled = false;
            Raise(EffectStarted, new EffectProcessStartedEventArgs());

            Exception error = null;
            try
            {
                Initialize();
            }
            catch (Exception ex)
            {
                error = ex;
            }

            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    if (error == null)
                    {
                        Execute();
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                bool cancelled = error != null || Cancelled;
                Raise(EffectCompleted, new EffectProcessCompletedEventArgs(Source, watch.Elapsed, error, cancelled));
            });
        }

        public void Abort()
        {
            _cancelled = true;
        }

        /// <summary>
        /// Lets go of the bitmap.
        /// </summary>
        public void Clear()
        {
            Source = null;
        }

        /// <summary>
        /// progress is 0..100 in this effect's own scale.
        /// </summary>
        protected void UpdateProgress(int progress)
        {
            if (_master != null)
            {
                _master.UpdateProgress(_progressBegin + progress * (_progressEnd - _progressBegin) / 100);
            }
            else
            {
                Raise(ProgressChanged, new EffectProgressChangedEventArgs(progress));
            }
        }

        /// <summary>
        /// Runs the action on the UI thread and returns when it has finished; its exception reaches
        /// the caller.
        /// </summary>
        protected void CrossThreadContext(Action action)
        {
            Dispatcher dispatcher = Deployment.Current.Dispatcher;

            if (dispatcher.CheckAccess())
            {
                action();
                return;
            }

            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        error = ExceptionDispatchInfo.Capture(ex);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            if (error != null)
            {
                error.Throw();
            }
        }

        /// <summary>
        /// Raises the event on the UI thread: at once when called there, else through its queue.
        /// </summary>
        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler == null)
            {
                return;
            }

            if (Deployment.Current.Dispatcher.CheckAccess())
            {
                handler(this, args);
            }
            else
            {
                Deployment.Current.Dispatcher.BeginInvoke(() => handler(this, args));
            }
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
