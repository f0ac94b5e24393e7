/*
 * Runs one image effect for a page view: Initialize shows a live preview of a page-sized copy of
 * the app bitmap, and ApplyTransformation runs the effect asynchronously on a full-size clone.
 * Preview renders wait on a dispatcher timer that is replaced on every request, so only the latest
 * request renders. Effect events are posted to the page dispatcher, where a cancel bar and a
 * back-key abort are installed, and on completion the result is stored and Success or Fail is
 * raised. IsRunning blocks a second run until completion.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using WP7.Cydemex.Imaging;
using WP7.Cydemex.Imaging.Effects;
using System.ComponentModel;
using WP7.Cydemex.UI.Assets;

namespace WP7.Cydemex.UI.Presenters
{
    /// <summary>
    /// Base presenter that handles preview and image transformation
    /// </summary>
    public abstract class BaseEffectTransformationPresenter : ITransformationPresenter
    {
        /// <summary>
        /// The constructor calls ReconfigureApplicationBar and GetCydemexEffect before any derived
        /// constructor body runs, so overrides must not rely on state set there.
        /// </summary>
        public BaseEffectTransformationPresenter(Views.ITransformationView view)
        {
            View = view;
            IsRunning = false;
            PreviewScale = 1.0;
            StaticBitmap = null;
            Effect = null;
            IntervalBetweenUpdates = 0;
            UpdateTimer = new DispatcherTimer();
            UpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, IntervalBetweenUpdates);
            ReconfigureApplicationBar();
        }

        /// <summary>
        /// Runs Release from the finalizer and discards any exception it throws.
        /// </summary>
        ~BaseEffectTransformationPresenter()
        {
            try
            {
                Release();
            }
            catch
            {
            }
        }

        /// <summary>
        /// While a run is in progress, the back key aborts the effect and cancels the navigation so
        /// the page stays open; with no running effect, navigation goes ahead.
        /// </summary>
        private void MainPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Effect != null)
            {
                Effect.Abort();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Asked for again on each preview tick and each run, and its Source and PreviewScale are
        /// set just before use.
        /// </summary>
        protected abstract BaseEffect GetCydemexEffect();

        protected WriteableBitmap StaticBitmap { get; set; }
        protected double PreviewScale { get; set; }
        private DispatcherTimer UpdateTimer { get; set; }
		/// <summary>
		/// Delay in milliseconds before a requested preview renders; 0 renders at the next
		/// dispatcher tick. It is read when the timer is recreated, so a change applies from the
		/// next UpdatePreview.
		/// </summary>
		protected int IntervalBetweenUpdates { get; set; }
        /// <summary>
        /// Set from the sender of EffectStarted and cleared on completion; the back key and the
        /// cancel button abort through it.
        /// </summary>
        private BaseEffect Effect { get; set; }

        public Views.ITransformationView View { get; set; }
        public bool IsRunning { get; protected set; }

        #region Initialize and reset

        /// <summary>
        /// Method that configures and initialize the presenter and user interface. For example, if the effect has configurable parameters, it can
        /// configure the sliders filling appropriate values.
        /// </summary>
        public virtual void InitializeParameters()
        {
        }

        /// <summary>
        /// The page must already be laid out, since ActualWidth and ActualHeight bound the preview
        /// size, e.g. a 2592×1944 photo on a 480×728 page is requested at 480×728.
        /// </summary>
        public virtual void Initialize()
        {
            CydemexApplication.Instance.UserHistorySteps.Add(GetCydemexEffect().Name);

            // Desenvolvedor:
            // Chama o método que inicializa o preview e a interface do efeito.
            InitializeParameters();

            var configurationEnabled = GetCydemexEffect().Configurable;
            View.ConfigurationPanel.Visibility = configurationEnabled ? Visibility.Visible : Visibility.Collapsed;

            SetSource(StaticBitmap = BitmapOps.AdjustBitmapSize(
                CydemexApplication.Instance.Bitmap, 
                (int)Math.Min(View.Page.ActualWidth, CydemexApplication.Instance.Bitmap.PixelWidth), 
                (int)Math.Min(View.Page.ActualHeight, CydemexApplication.Instance.Bitmap.PixelHeight), 
                true));
        }

        public virtual void Reset()
        {
            InitializeParameters();
            UpdatePreview();
        }
        #endregion

        /// <summary>
        /// PreviewScale is the preview width over the full bitmap width, e.g. 480 / 1920 = 0.25;
        /// every preview render passes it to the effect, while full-size runs use 1.
        /// </summary>
        public void SetSource(WriteableBitmap source)
        {
            StaticBitmap = source;
            View.PreviewImage.Source = source;
            PreviewScale = (double)source.PixelWidth / (double)CydemexApplication.Instance.Bitmap.PixelWidth;
            UpdatePreview();
        }

        #region Preview manipulation

        /// <summary>
        /// Calls the preview effect
        /// </summary>
        public void UpdatePreview()
        {
            try
            {
                // Stopping and replacing the timer drops any render still pending, so of several
                // calls within the interval only the last one renders.
                UpdateTimer.Stop();
                UpdateTimer = new DispatcherTimer();
                UpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, IntervalBetweenUpdates);
                // The tick renders once, because the finally block stops the timer; an exception
                // leaves the previous preview on screen.
                UpdateTimer.Tick += (sender, args) =>
                {
                    try
                    {
                        // Generates the processed preview and display it
                        // NOTE: Cloning is required because the Apply() operation is not undoable
                        WriteableBitmap img = StaticBitmap.Clone();
                        var effect = GetCydemexEffect();
                        effect.PreviewScale = PreviewScale;
                        effect.Source = img;
                        View.PreviewImage.Source = effect.Apply();
                        // A fresh clone is made on every render, so the effect state and the clone
                        // are released straight after.
                        effect.Clear();
                        GCHelper.Collect(img);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        UpdateTimer.Stop();
                    }

                };

                UpdateTimer.Start();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Perform transformation

        /// <summary>
        /// Ignored while a run is in progress; only the completed handler clears IsRunning.
        /// </summary>
        public void ApplyTransformation()
        {
            if (IsRunning)
                return;

            IsRunning = true;
            var cydemexEffect = GetCydemexEffect();
            // The effect works on a full-resolution clone, so the app bitmap stays intact if the
            // run is cancelled or fails.
            cydemexEffect.Source = CydemexApplication.Instance.Bitmap.Clone();
            cydemexEffect.PreviewScale = 1;
            cydemexEffect.EffectStarted += Effect_EffectStarted;
            cydemexEffect.ProgressChanged += Effect_ProgressChanged;
            cydemexEffect.EffectCompleted += Effect_EffectCompleted;
            cydemexEffect.ApplyAsync();
        }

        private void Effect_EffectStarted(object sender, EffectProcessStartedEventArgs args)
        {
            View.Page.Dispatcher.BeginInvoke(() =>
            {
                Effect = sender as BaseEffect;

                CydemexApplication.Instance.MainPage.BackKeyPress += MainPage_BackKeyPress;

                // While the run lasts, the page's application bar is replaced by one that holds
                // only a cancel button.
                var appBar = new ApplicationBar();
                appBar.Opacity = 0.7;

                var btnCancel = new ApplicationBarIconButton
                {
                    Text = Strings.AppBarCancelButton,
                    IconUri = new Uri(Images.Cancel, UriKind.Relative)
                };

                btnCancel.Click += (s, a) =>
                {
                    CydemexApplication.Instance.UserHistorySteps.Add("Cancel");
                    Effect.Abort();
                };

                appBar.Buttons.Add(btnCancel);

                View.Page.ApplicationBar = appBar;
            });
        }

        private void Effect_ProgressChanged(object sender, EffectProgressChangedEventArgs args)
        {
            View.Page.Dispatcher.BeginInvoke(() =>
            {
                View.SetProgress(args.ProgressPercentage);
            });
        }

        private void Effect_EffectCompleted(object sender, EffectProcessCompletedEventArgs args)
        {
            View.Page.Dispatcher.BeginInvoke(() =>
            {
                CydemexApplication.Instance.MainPage.BackKeyPress -= MainPage_BackKeyPress;

                if (!args.Cancelled)
                {
                    try
                    {
                        // The previous after-photo and app bitmap are released before the result
                        // replaces both and the bitmap is flagged as modified.
                        GCHelper.Collect(View.CurrentAfterPhoto);
                        GCHelper.Collect(CydemexApplication.Instance.Bitmap);

                        CydemexApplication.Instance.Bitmap = args.Result;
                        View.CurrentAfterPhoto = args.Result;
                        CydemexApplication.Instance.BitmapModified = true;
                        OnSuccess();
                        AnalyticsHelper.Instance.Track(Effect.Category.ToString(), Effect.ToString(), "Elapsed Time", (int)args.ElapsedTime.TotalMilliseconds);
                    }
                    catch (Exception ex)
                    {
                        // Any failure while storing the result resets the progress and raises Fail
                        // instead of Success.
                        AnalyticsHelper.Instance.Track("Bug", Effect.ToString(), Utils.FormatExceptionMessage(ex));
                        View.SetProgress(0);
                        OnFail();
                    }
                }
                else
                {
                    // A cancelled run also raises Fail; an error is tracked only when the effect
                    // reports one.
                    if (args.Error != null)
                    {
                        AnalyticsHelper.Instance.Track("Bug", Effect.ToString(), Utils.FormatExceptionMessage(args.Error));
                    }

                    View.SetProgress(0);
                    OnFail();
                }

                // Frees the clone made in ApplyTransformation, then clears IsRunning so another
                // run may start.
                GCHelper.Collect(Effect.Source);
                Effect = null;

                IsRunning = false;
            });
        }
        #endregion

        /// <summary>
        /// Detaches the back-key abort, then hides and empties the configuration panel. It frees
        /// the source of any effect that is still running, together with the effect and the preview
        /// bitmap, and clears the preview image.
        /// </summary>
        public virtual void Release()
        {
            try
            {
                CydemexApplication.Instance.MainPage.BackKeyPress -= MainPage_BackKeyPress;
            }
            catch (Exception)
            {
            }

            View.ConfigurationPanel.Visibility = Visibility.Collapsed;
            View.ConfigurationPanel.Children.Clear();

            GCHelper.Collect();

            if (Effect != null)
            {
                GCHelper.Collect(Effect.Source);
                Effect.Source = null;
            }

            GCHelper.Collect(Effect, StaticBitmap);

            View.PreviewImage.Source = null;
        }

        #region Events
        public event EventHandler Success;
        protected void OnSuccess()
        {
            if (Success != null)
            {
                Success(this, new EventArgs());
            }
        }

        public event EventHandler Fail;
        protected void OnFail()
        {
            if (Fail != null)
            {
                Fail(this, new EventArgs());
            }
        }
        #endregion

        /// <summary>
        /// Enables the first menu item and the second button only for configurable effects; when
        /// the bar has menu items it must also have at least two buttons.
        /// </summary>
        public virtual void ReconfigureApplicationBar()
        {
            var applicationBar = (ApplicationBar)CydemexApplication.Instance.MainPage.ApplicationBar;

            if (applicationBar != null && applicationBar.MenuItems.Count > 0)
            {
                var configurable = GetCydemexEffect().Configurable;
                (applicationBar.MenuItems[0] as ApplicationBarMenuItem).IsEnabled = configurable;
                (applicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = configurable;
            }
        }
    }
}
