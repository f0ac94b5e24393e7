// Stand-in of the phone: starts the app as the phone does, pumps its dispatcher and plays the user's touches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using SkiaSharp;
using WP7.Cydemex.UI;

namespace PhoneHost
{
    public class Phone
    {
        private Phone()
        {
        }

        public MainPage Page
        {
            get { return CydemexApplication.Instance.MainPage; }
        }

        /// <summary>
        /// What the photo chooser returns; null: the user cancels it.
        /// </summary>
        public string PhotoPath { get; set; }

        /// <summary>
        /// Creates the app as the phone does, raises Launching and navigates to the main page.
        /// </summary>
        public static Phone Start(string photoPath, string picturesFolder)
        {
            var phone = new Phone { PhotoPath = photoPath };

            if (picturesFolder != null)
            {
                Directory.CreateDirectory(picturesFolder);
                MediaLibrary.PicturesFolder = picturesFolder;
            }

            // On the phone each start is a new process: the app's singletons and settings are read afresh.
            IsolatedStorageSettings.Unload();
            foreach (Type type in new[] { typeof(AppSettings), typeof(WP7.Cydemex.Utils.Settings), typeof(CydemexApplication) })
            {
                type.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Single(f => f.FieldType == type).SetValue(null, null);
            }

            TaskHost.Shown += phone.TaskShown;
            var app = new App();
            app.StartServices();
            PhoneApplicationService.Current.RaiseLaunching();
            app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            phone.Settle();
            return phone;
        }

        /// <summary>
        /// Points the outside services' addresses at stubs/Services listening at the URL.
        /// </summary>
        public static void PointServicesAt(string url)
        {
            url = url.TrimEnd('/');
            WP7.Cydemex.Sharing.FacebookApi.LoginDialogUrl = url + "/dialog/oauth";
            WP7.Cydemex.Sharing.FacebookApi.PostPhotoUri = new Uri(url + "/me/photos");
            WP7.Cydemex.Sharing.TwitterApi.PostPhotoUri = new Uri(url + "/api/uploadAndPost");
            FlickrNet.Flickr.RestUrl = url + "/services/rest/";
            FlickrNet.Flickr.UploadUrl = url + "/services/upload/";
            FlickrNet.Flickr.AuthMobileUrl = url + "/services/auth/";
            WP7.Cydemex.UI.Bing.Geocode.GeocodeServiceClient.ServiceUri = new Uri(url + "/webservices/v1/geocodeservice/GeocodeService.svc");
            CydemexApplication.ChangelogUrl = url + "/wp7/photoeditor/changelog.xml";
        }

        /// <summary>
        /// The app closes: Closing is raised and the settings are written, as the phone does.
        /// </summary>
        public void Quit()
        {
            PhoneApplicationService.Current.RaiseClosing();
            Settle();
            IsolatedStorageSettings.ApplicationSettings.Save();
            TaskHost.Shown -= TaskShown;
        }

        #region Pumping

        /// <summary>
        /// Runs the dispatcher until nothing is queued, no timer and no effect runs, and nothing
        /// more arrives for a moment.
        /// </summary>
        public void Settle()
        {
            Dispatcher dispatcher = Dispatcher.Main;
            Func<bool> idle = () => dispatcher.IsIdle && !(Page != null && Page.CurrentPresenter != null && Page.CurrentPresenter.IsRunning);
            DateTime end = DateTime.UtcNow.AddMinutes(5);

            while (DateTime.UtcNow < end)
            {
                dispatcher.PumpUntil(idle, end - DateTime.UtcNow);

                if (!dispatcher.PumpUntil(() => !idle(), TimeSpan.FromMilliseconds(100)))
                {
                    return;
                }
            }
        }

        private void TaskShown(object task)
        {
            var chooser = task as PhotoChooserTask;

            if (chooser != null)
            {
                PhotoResult result = PhotoPath == null
                    ? new PhotoResult(TaskResult.Cancel)
                    : new PhotoResult(TaskResult.OK) { ChosenPhoto = new MemoryStream(File.ReadAllBytes(PhotoPath)), OriginalFileName = PhotoPath };
                Dispatcher.Main.BeginInvoke(() => chooser.Complete(result));
                return;
            }

            var email = task as EmailComposeTask;
            Console.WriteLine(email != null
                ? string.Format("E-mail to \"{0}\", subject \"{1}\":\n{2}", email.To, email.Subject, email.Body)
                : string.Format("{0} shown", task.GetType().Name));
        }

        #endregion

        #region Finding elements

        /// <summary>
        /// The elements shown, parents first, without collapsed ones and what they hold.
        /// </summary>
        public IEnumerable<DependencyObject> Visible()
        {
            return Visible(Application.Current.RootVisual, 0).Select(e => e.Key);
        }

        private static IEnumerable<KeyValuePair<DependencyObject, int>> Visible(DependencyObject element, int depth)
        {
            UIElement ui = element as UIElement;

            if (element == null || ui != null && ui.Visibility == Visibility.Collapsed)
            {
                yield break;
            }

            yield return new KeyValuePair<DependencyObject, int>(element, depth);

            foreach (DependencyObject child in LogicalChildren.Of(element))
            {
                foreach (var pair in Visible(child, depth + 1))
                {
                    yield return pair;
                }
            }
        }

        /// <summary>
        /// By x:Name, else by the text it shows, else by its label (a slider's title, a switch's
        /// header), else by its type name.
        /// </summary>
        public DependencyObject Find(string target)
        {
            var shown = Visible().ToList();
            return shown.FirstOrDefault(e => e is FrameworkElement && ((FrameworkElement)e).Name == target)
                ?? shown.FirstOrDefault(e => e is ButtonBase && Same(TextOf(e), target))
                ?? shown.FirstOrDefault(e => Same(TextOf(e), target) || Same(LabelOf(e), target))
                ?? shown.FirstOrDefault(e => e.GetType().Name == target);
        }

        private static bool Same(string text, string target)
        {
            return text != null && string.Equals(text.Trim(), target, StringComparison.OrdinalIgnoreCase);
        }

        private static string TextOf(DependencyObject element)
        {
            if (element is TextBlock)
            {
                return ((TextBlock)element).Text;
            }

            if (element is TextBox)
            {
                return ((TextBox)element).Text;
            }

            if (element is PivotItem)
            {
                return ((PivotItem)element).Header as string;
            }

            var content = element as ContentControl;
            return content != null ? content.Content as string : null;
        }

        private static string LabelOf(DependencyObject element)
        {
            PropertyInfo label = element.GetType().GetProperty("DisplayTitle") ?? element.GetType().GetProperty("Header");
            return label != null ? label.GetValue(element) as string : null;
        }

        #endregion

        #region Touches

        /// <summary>
        /// An application bar button or menu item by its text, else an element: a button is
        /// clicked, a switch toggled, anything else touched at its centre.
        /// </summary>
        public bool Tap(string target)
        {
            IApplicationBar bar = Page.ApplicationBar;
            var item = bar == null ? null : bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>())
                .FirstOrDefault(i => Same(i.Text, target));

            if (item != null)
            {
                item.RaiseClick();
                Settle();
                return true;
            }

            DependencyObject element = Find(target);

            if (element is ButtonBase)
            {
                ((ButtonBase)element).PerformClick();
            }
            else if (element is FrameworkElement)
            {
                var ui = (FrameworkElement)element;
                Touch(ui, new[] { new Point(ui.ActualWidth / 2, ui.ActualHeight / 2) });
            }
            else
            {
                return false;
            }

            Settle();
            return true;
        }

        /// <summary>
        /// Sets a text box, password, switch, check box, list (by item text) or slider.
        /// </summary>
        public bool Set(string target, string value)
        {
            DependencyObject element = Find(target);

            // A text box, switch or font list with its hint is set through the control it holds.
            if (element is UserControl)
            {
                element = Visible(element, 0).Select(e => e.Key).FirstOrDefault(e => e is TextBox || e is ToggleSwitch || e is ListPicker) ?? element;
            }

            // A caption names the control that follows it (Resize's "width" and its text box).
            var caption = element as TextBlock;
            if (caption != null && caption.Parent is Panel)
            {
                var children = ((Panel)caption.Parent).Children;
                element = children.Skip(children.IndexOf(caption) + 1).FirstOrDefault(c => c is Control) ?? element;
            }

            if (element is PasswordBox)
            {
                ((PasswordBox)element).Password = value;
            }
            else if (element is TextBox)
            {
                ((TextBox)element).Text = value;
            }
            else if (element is ToggleButton)
            {
                ((ToggleButton)element).IsChecked = IsOn(value);
            }
            else if (element is ListPicker)
            {
                var list = (ListPicker)element;
                // Items of a dictionary (key and shown text) are also found by their key.
                list.SelectedIndex = list.Items.ToList().FindIndex(i => Same(list.DisplayText(i), value) || Same(Convert.ToString(i.GetType().GetProperty("Key")?.GetValue(i)), value));
            }
            else if (element != null && element.GetType().GetProperty("SelectedColor") != null)
            {
                element.GetType().GetProperty("SelectedColor").SetValue(element, ParseColor(value));
            }
            else if (element != null && element.GetType().GetProperty("Value") != null)
            {
                element.GetType().GetProperty("Value").SetValue(element, double.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                return false;
            }

            Settle();
            return true;
        }

        private static bool IsOn(string value)
        {
            return value == "on" || value == "true" || value == "1";
        }

        private static Color ParseColor(string value)
        {
            uint argb = Convert.ToUInt32(value.TrimStart('#'), 16);
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        /// <summary>
        /// tap, hold, doubletap at one point, drag from one point to another and pinch two points
        /// apart (or together): on an element by its mouse events (points in its own space), or
        /// without one on the page's gesture listener.
        /// </summary>
        public bool Gesture(string kind, Point[] points, string target)
        {
            if (target != null)
            {
                var element = Find(target) as UIElement;

                if (element == null)
                {
                    return false;
                }

                Touch(element, points);
            }
            else
            {
                GestureListener listener = Page.GestureListener;
                object source = Page.PreviewImage;
                Point first = points[0], last = points[points.Length - 1];

                switch (kind)
                {
                    case "tap":
                        listener.RaiseTap(new Microsoft.Phone.Controls.GestureEventArgs(first, source));
                        break;
                    case "doubletap":
                        listener.RaiseDoubleTap(new Microsoft.Phone.Controls.GestureEventArgs(first, source));
                        break;
                    case "hold":
                        listener.RaiseHold(new Microsoft.Phone.Controls.GestureEventArgs(first, source));
                        break;
                    case "drag":
                        listener.RaiseDragStarted(new DragStartedGestureEventArgs(first, source, System.Windows.Controls.Orientation.Horizontal));
                        listener.RaiseDragDelta(new DragDeltaGestureEventArgs(last, source, last.X - first.X, last.Y - first.Y));
                        listener.RaiseDragCompleted(new DragCompletedGestureEventArgs(last, source, last.X - first.X, last.Y - first.Y));
                        break;
                    case "pinch":
                        listener.RaisePinchStarted(new PinchStartedGestureEventArgs(points[0], points[1], source));
                        listener.RaisePinchDelta(new PinchGestureEventArgs(points[0], points[1], points[2], points[3], source));
                        listener.RaisePinchCompleted(new PinchGestureEventArgs(points[0], points[1], points[2], points[3], source));
                        break;
                    default:
                        return false;
                }
            }

            Settle();
            return true;
        }

        /// <summary>
        /// A touch from the first point, moving to the second: the points are in the element's own
        /// space where the touch begins, and the touch keeps its place on the screen while the
        /// element under it moves. As on the phone, each event is raised on the element and then on
        /// each element holding it, until one handles it.
        /// </summary>
        private static void Touch(UIElement element, Point[] points)
        {
            Point start = CanvasPosition(element);
            Func<Point, Point> at = p =>
            {
                Point now = CanvasPosition(element);
                return new Point(p.X + start.X - now.X, p.Y + start.Y - now.Y);
            };
            var down = new MouseButtonEventArgs(points[0]);

            foreach (UIElement holder in Holders(element).TakeWhile(h => !down.Handled))
            {
                holder.RaiseMouseLeftButtonDown(down);
            }

            for (int step = 1; step <= 4 && points.Length > 1; ++step)
            {
                var move = new MouseEventArgs(at(Lerp(points[0], points[1], step / 4.0)));

                foreach (UIElement holder in Holders(element))
                {
                    holder.RaiseMouseMove(move);
                }
            }

            var up = new MouseButtonEventArgs(at(points[points.Length - 1]));

            foreach (UIElement holder in Holders(element).TakeWhile(h => !up.Handled))
            {
                holder.RaiseMouseLeftButtonUp(up);
            }
        }

        /// <summary>
        /// The element and the elements holding it, innermost first.
        /// </summary>
        private static IEnumerable<UIElement> Holders(UIElement element)
        {
            for (DependencyObject e = element; e is UIElement; e = VisualTreeHelper.GetParent(e))
            {
                yield return (UIElement)e;
            }
        }

        /// <summary>
        /// Where the canvases the element stands on have put it.
        /// </summary>
        private static Point CanvasPosition(UIElement element)
        {
            return new Point(Holders(element).Sum(e => Canvas.GetLeft(e)), Holders(element).Sum(e => Canvas.GetTop(e)));
        }

        private static Point Lerp(Point from, Point to, double t)
        {
            return new Point(from.X + (to.X - from.X) * t, from.Y + (to.Y - from.Y) * t);
        }

        /// <summary>
        /// The hardware Back key; false when it left the app.
        /// </summary>
        public bool Back()
        {
            bool stayed = Page.RaiseBackKeyPress();
            Settle();
            return stayed || Page.CurrentView != "Main";
        }

        #endregion

        #region Output

        /// <summary>
        /// The elements shown with their names and texts, then the application bar.
        /// </summary>
        public string Screen()
        {
            var text = new System.Text.StringBuilder();
            text.AppendFormat("[{0}]\n", Page.CurrentView);

            foreach (var pair in Visible(Application.Current.RootVisual, 0))
            {
                var element = pair.Key as FrameworkElement;
                string shown = TextOf(pair.Key) ?? LabelOf(pair.Key);

                if (element != null && (!string.IsNullOrEmpty(element.Name) || !string.IsNullOrEmpty(shown) || element is ListPicker || element is ToggleButton))
                {
                    text.AppendFormat("{0}{1}{2}{3}\n", new string(' ', pair.Value), element.GetType().Name,
                        string.IsNullOrEmpty(element.Name) ? string.Empty : " #" + element.Name,
                        (string.IsNullOrEmpty(shown) ? string.Empty : " \"" + shown + "\"") + StateOf(element));
                }
            }

            IApplicationBar bar = Page.ApplicationBar;

            if (bar != null)
            {
                text.Append("app bar:");
                foreach (ApplicationBarMenuItem button in bar.Buttons)
                {
                    text.AppendFormat(" [{0}{1}]", button.Text, button.IsEnabled ? string.Empty : " (off)");
                }

                text.Append(" menu:");
                foreach (ApplicationBarMenuItem item in bar.MenuItems)
                {
                    text.AppendFormat(" [{0}{1}]", item.Text, item.IsEnabled ? string.Empty : " (off)");
                }

                text.Append('\n');
            }

            return text.ToString();
        }

        private static string StateOf(FrameworkElement element)
        {
            PropertyInfo value = element.GetType().GetProperty("Value");

            if (element is ToggleButton)
            {
                return ((ToggleButton)element).IsChecked == true ? " on" : " off";
            }

            if (element is ListPicker)
            {
                var list = (ListPicker)element;
                return " = " + (list.SelectedItem == null ? string.Empty : list.DisplayText(list.SelectedItem));
            }

            return value != null && value.PropertyType == typeof(double) ? " = " + value.GetValue(element) : string.Empty;
        }

        /// <summary>
        /// The transformation's preview (or the image its screen shows instead), or on the other
        /// views the photo, as PNG.
        /// </summary>
        public bool Shot(string file)
        {
            var bitmap = (Page.CurrentPresenter == null ? CydemexApplication.Instance.Bitmap
                : Page.PreviewImage.Source ?? Visible().OfType<Image>().Select(i => i.Source).FirstOrDefault(i => i is WriteableBitmap)) as WriteableBitmap;

            if (bitmap == null)
            {
                return false;
            }

            using (SKImage image = bitmap.ToSKImage())
            using (SKData png = image.Encode(SKEncodedImageFormat.Png, 100))
            using (FileStream stream = File.Create(file))
            {
                png.SaveTo(stream);
            }

            return true;
        }

        #endregion
    }
}
