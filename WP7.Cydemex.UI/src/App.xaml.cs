using System;
using System.Windows;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using System.Resources;
using System.Linq.Expressions;
using Microsoft.Phone.Tasks;
using WP7.Cydemex.Utils;
using WP7.Cydemex.UI.Assets;
using System.Diagnostics;
using Microsoft.WebAnalytics;

namespace WP7.Cydemex.UI
{
    public partial class App : Application
    {
        internal const string BingMapsId = "YOUR_BING_MAPS_KEY";

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Recorded in the step history that is appended to e-mailed error reports.
            CydemexApplication.Instance.UserHistorySteps.AddLine("Launching");
            // Disabling idle detection lets the app keep running while the phone is locked. It is
            // only done when the user has turned this setting on.
            if (AppSettings.Current.RunUnderLockedScreen)
            {
                PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }
        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }
        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }
        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }

            var exception = e.Exception;

            if (exception != null)
            {
                var message = exception.Message;

                // Empty messages, and messages containing either of these two texts, are dropped
                // without telling the user or tracking them. The failure is still marked handled
                // below.
                if (!message.Equals(string.Empty) &&
                    !message.Contains("0x8000ffff") &&
                    !message.Contains("Navigation is not allowed"))
                {
                    CydemexApplication.Instance.UserHistorySteps.Add("BUG");
                    AnalyticsHelper.Instance.Track("Bug", "Unhandled", Utils.FormatExceptionMessage(exception));
                    // OK opens an e-mail draft with the exception, the report header and the
                    // recorded user steps. Cancel just closes the box.
                    var result = MessageBox.Show(Strings.AppUnhandledErrorMessage, Strings.AppTitle, MessageBoxButton.OKCancel);

                    if (result == MessageBoxResult.OK)
                    {
                        new EmailService().ShowTask(
                            "Cydemex Photo Editor error",
                            string.Format("{0}\n\n{1}\n{2}", exception.ToString(), Strings.AppReportHeader, CydemexApplication.Instance.UserHistorySteps.ToString()));
                    }
                }
            }
            // Marking the failure handled keeps the application running instead of letting the
            // navigation error surface.
            e.Handled = true;
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }

            var exception = e.ExceptionObject;

            if (exception != null)
            {
                var message = exception.Message;

                // This is the same filter and report flow as for navigation failures, so a change
                // to one handler should be made in both.
                if (!message.Equals(string.Empty) &&
                    !message.Contains("0x8000ffff") &&
                    !message.Contains("Navigation is not allowed"))
                {
                    CydemexApplication.Instance.UserHistorySteps.Add("BUG");
                    AnalyticsHelper.Instance.Track("Bug", "Unhandled", Utils.FormatExceptionMessage(exception));
                    var result = MessageBox.Show(Strings.AppUnhandledErrorMessage, Strings.AppTitle, MessageBoxButton.OKCancel);

                    if (result == MessageBoxResult.OK)
                    {
                        new EmailService().ShowTask(
                            "Cydemex Photo Editor error",
                            string.Format("{0}\n\n{1}\n{2}", exception, Strings.AppReportHeader, CydemexApplication.Instance.UserHistorySteps.ToString()));
                    }
                }
            }

            // Handling every unhandled exception, whether reported or filtered, stops the runtime
            // from shutting the application down.
            e.Handled = true;
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
            {
                return;
            }

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new Delay.AnimateOrientationChangesFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
            {
                RootVisual = RootFrame;
            }

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
