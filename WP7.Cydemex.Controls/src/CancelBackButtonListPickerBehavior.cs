namespace WP7.Cydemex.Controls
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Interactivity;
    using System.Windows.Media;
    using Microsoft.Phone.Controls;

    /// <summary>
    /// Behaviour that hooks the back key of the page hosting a listpicker.
    /// </summary>
    public class CancelBackButtonListPickerBehavior : Behavior<ListPicker>
    {
        /// <summary>
        /// Haooks up the loaded event so we can get the page.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += this.AssociatedObject_Loaded;
        }

        /// <summary>
        /// Once the list picker is loaded, we track down the page it is parented in.
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">arguments</param>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // The page is only reachable once the picker is in the visual tree, so the lookup
            // waits for Loaded rather than OnAttached; if no page ancestor exists, back-key
            // hooking is skipped. A later Loaded first unhooks the page found before.
            if (this._page != null)
                this._page.BackKeyPress -= this.Page_BackKeyPress;
            this._page = FindParentOfType<PhoneApplicationPage>(this.AssociatedObject);
            if (this._page != null)
                this._page.BackKeyPress += this.Page_BackKeyPress;
        }

        /// <summary>
        /// Recycles event handlers.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (this._page != null)
                this._page.BackKeyPress -= this.Page_BackKeyPress;
            // Unhooking here matters because the page outlives the picker; without it the page
            // would keep this behaviour and its picker alive.
            this.AssociatedObject.Loaded -= this.AssociatedObject_Loaded;
        }

        private PhoneApplicationPage _page;


        void Page_BackKeyPress(object sender, CancelEventArgs e)
        {
            
        }

        /// <summary>
        /// Method to assist getting the parent of an object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="element"></param>
        /// <returns></returns>
        public static T FindParentOfType<T>(FrameworkElement element)
        {
            // The search starts at the parent, so the element itself is never returned even if it
            // is a T.
            FrameworkElement frameworkElement = VisualTreeHelper.GetParent(element) as FrameworkElement;
            while (frameworkElement != null)
            {
                if (frameworkElement is T)
                {
                    // The cast goes through object because T has no constraint linking it to
                    // FrameworkElement.
                    return (T)(object)frameworkElement;
                }
                frameworkElement = VisualTreeHelper.GetParent(frameworkElement) as FrameworkElement;
            }
            // Reaching the root without a match yields null for reference types.
            return default(T);
        }

    }

    

}
