/*
 * About panel: shows the app title with the client version, shows a Buy button only for trial
 * installs, and logs each button press to the app's user history before buying or navigating.
 */
using System.Windows;
using System.Windows.Controls;
using WP7.Cydemex.Controls;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI.Controls {
    public partial class AboutCydemex : UserControl {
        public AboutCydemex() {
            InitializeComponent();

            ApplicationTitle.Text = string.Format(Strings.AboutCydemexTitle, Client.GetVersion());
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // Visible only while the app reports a trial, so full-license users never see the Buy
            // option.
            BuyButton.Visibility = (CydemexApplication.Instance.IsTrial ? Visibility.Visible : Visibility.Collapsed);
        }

        private void BuyButton_Click(object sender, RoutedEventArgs e) {
            CydemexApplication.Instance.UserHistorySteps.Add("Buy");
            CydemexApplication.Instance.Buy();
            // Reruns the trial check so the button's visibility matches IsTrial as it stands once
            // Buy returns.
            UserControl_Loaded(this, new RoutedEventArgs());
        }

        private void FeedbackButton_Click(object sender, RoutedEventArgs e) {
            // Each handler records its step name before acting, so the history keeps the press
            // even if the following call fails.
            CydemexApplication.Instance.UserHistorySteps.Add("Feedback");
            CydemexApplication.Instance.MainPage.NavigateToFeedback();
        }

        private void ChangelogButton_Click(object sender, RoutedEventArgs e) {
            CydemexApplication.Instance.UserHistorySteps.Add("Changelog");
            CydemexApplication.Instance.MainPage.NavigateToChangelog();
        }
    }
}
