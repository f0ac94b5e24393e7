/*
 * Drives the app through a phone host as a user would, checking the settings page, the about page
 * and the error report. The constructor writes a photo into a temporary folder for each test. It
 * also hooks KeepEmail to TaskHost.Shown, so every EmailComposeTask the app shows is collected in
 * _emails for the asserts. Dispose unhooks it, resets and saves the app settings, and deletes the
 * folder. The "UI" collection keeps these tests from running in parallel with others in that
 * collection, which touch the same app state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Phone.Tasks;
using PhoneHost;
using SkiaSharp;
using WP7.Cydemex.Controls;
using WP7.Cydemex.UI;
using WP7.Cydemex.UI.Assets;
using WP7.Cydemex.Utils;
using Xunit;

namespace WP7.Cydemex.Tests
{
    [Collection("UI")]
    public class SettingsUiTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance for each test, so each test gets a folder of its own.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
        private readonly string _photo;
        private readonly string _pictures;
        private readonly List<EmailComposeTask> _emails = new List<EmailComposeTask>();

        public SettingsUiTests()
        {
            Directory.CreateDirectory(_folder);
            _photo = Path.Combine(_folder, "photo.jpg");
            _pictures = Path.Combine(_folder, "pictures");
            File.WriteAllBytes(_photo, PhotoInformationTests.MakePhoto());
            // Unhooked again in Dispose, so tasks from later tests don't land in this list.
            TaskHost.Shown += KeepEmail;
        }

        public void Dispose()
        {
            TaskHost.Shown -= KeepEmail;
            // The settings live in the user's store: the next start gets the defaults again.
            AppSettings.Current.Reset();
            AppSettings.Current.Save();
            Directory.Delete(_folder, true);
        }

        private void KeepEmail(object task)
        {
            // Other kinds of task the app shows are ignored.
            if (task is EmailComposeTask)
            {
                _emails.Add((EmailComposeTask)task);
            }
        }

        [Fact]
        public void SettingsOutlastARestartAndNameAndMarkTheNextSave()
        {
            // First session: change the settings, leave the page with Back, then quit.
            var phone = Phone.Start(_photo, _pictures);
            phone.Tap(Strings.AppBarSettingsMenuItem);
            phone.Set("FileNamePrefixText", "My Trip");
            phone.Set("QualitySlider", "70");
            phone.Set("EnableOnSaveSwitch", "on");
            phone.Set("WatermarkText", "HELLO");
            phone.Set("FontSizeSlider", "40");
            phone.Set("ActionAfterSaveList", "None");
            phone.Back();
            phone.Quit();

            // Second session: the values must come back from storage, and the save that follows
            // must use them.
            phone = Phone.Start(_photo, _pictures);
            phone.Tap(Strings.AppBarSettingsMenuItem);
            Assert.Equal("My Trip", ((TextBoxWithHint)phone.Find("FileNamePrefixText")).Text);
            Assert.Equal(70, ((EditableSlider)phone.Find("QualitySlider")).Value);
            phone.Back();
            phone.Tap(Strings.AppBarOpenButton);
            // The action after save was set to None, so after saving the app stays on the main
            // view.
            phone.Tap(Strings.AppBarSaveButton);
            Assert.Equal("Main", phone.Page.CurrentView);
            phone.Quit();

            // Single fails unless exactly one file was saved, and its name must start with the
            // prefix plus an underscore.
            string saved = Directory.GetFiles(_pictures).Single();
            Assert.StartsWith("My Trip_", Path.GetFileName(saved));
            // The photo is dark with little blue; the white watermark is the only bright blue.
            using (SKBitmap bitmap = SKBitmap.Decode(saved))
            {
                Assert.Contains(bitmap.Pixels, p => p.Blue > 150);
            }
        }

        [Fact]
        public void AboutShowsVersionAndBuyListsTheServedChangelogAndMailsFeedback()
        {
            // The changelog is fetched from the stub services, so they run for the whole session.
            using (var server = SharingServicesFixture.StartServices(Path.Combine(_folder, "received")))
            {
                var phone = Phone.Start(_photo, _pictures);
                phone.Tap(Strings.AppBarAboutMenuItem);
                Assert.Contains(Client.GetVersion(), ((TextBlock)phone.Find("ApplicationTitle")).Text);
                Assert.NotNull(phone.Find("BuyButton"));

                phone.Tap("ChangelogButton");
                // The changelog text is the last visible element, and it fills in only once the
                // download arrives, hence the wait.
                var text = (TextBlock)phone.Visible().Last();
                ShareUiTests.Until(phone, () => !string.IsNullOrEmpty(text.Text));
                Assert.StartsWith("1.1 (2011-10-01)\n- Watermark on save and share", text.Text);

                phone.Back();
                phone.Tap(Strings.AppBarAboutMenuItem);
                phone.Tap("FeedbackButton");
                phone.Quit();
            }

            // The feedback email's body lists the steps taken, so it names the launch and the
            // changelog visit.
            EmailComposeTask email = _emails.Single();
            Assert.Equal("Cydemex Photo Editor feedback", email.Subject);
            Assert.Contains("Steps:\n  1. Launching > Changelog > Feedback", email.Body);
        }

        [Fact]
        public void AnEscapingExceptionAskedOkGivesTheReportEmail()
        {
            var phone = Phone.Start(_photo, _pictures);
            phone.Tap(Strings.AppBarOpenButton);
            // The OK answer is queued before the exception, so it answers the message box that the
            // unhandled exception brings up, and that answer leads to the report email.
            MessageBox.Answer(MessageBoxResult.OK);

            // Thrown from a dispatcher callback so that it escapes as unhandled; Settle runs the
            // queued callback.
            Dispatcher.Main.BeginInvoke(() => { throw new InvalidOperationException("escaped"); });
            phone.Settle();
            phone.Quit();

            EmailComposeTask email = _emails.Single();
            Assert.Equal("Cydemex Photo Editor error", email.Subject);
            Assert.Contains("escaped", email.Body);
            Assert.Contains(Strings.AppReportHeader + "\n\n  1. Launching\n  2. Open > BUG", email.Body);
        }
    }
}
