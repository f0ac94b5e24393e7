// Stand-in of the phone's application bar: it holds its buttons and menu items; the host clicks them.
using System.Collections;

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBarMenuItem
    {
        bool IsEnabled { get; set; }

        string Text { get; set; }

        event EventHandler Click;
    }

    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }

        bool IsMenuEnabled { get; set; }

        double Opacity { get; set; }

        IList Buttons { get; }

        IList MenuItems { get; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public ApplicationBar()
        {
            IsVisible = true;
            IsMenuEnabled = true;
            Opacity = 1.0;
            // Buttons takes any number of items of any type here. The phone's application bar
            // holds at most four icon buttons and throws past that.
            Buttons = new ArrayList();
            MenuItems = new ArrayList();
        }

        public bool IsVisible { get; set; }

        public bool IsMenuEnabled { get; set; }

        public double Opacity { get; set; }

        public IList Buttons { get; private set; }

        public IList MenuItems { get; private set; }
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
            IsEnabled = true;
        }

        public ApplicationBarMenuItem(string text) : this()
        {
            Text = text;
        }

        public bool IsEnabled { get; set; }

        public string Text { get; set; }

        public event EventHandler Click;

        /// <summary>
        /// The host's tap on the item; a disabled item takes no tap.
        /// </summary>
        public void RaiseClick()
        {
            if (IsEnabled && Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public ApplicationBarIconButton()
        {
        }

        public ApplicationBarIconButton(Uri iconUri)
        {
            IconUri = iconUri;
        }

        public Uri IconUri { get; set; }
    }
}
