using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows;

namespace WP7.Cydemex.UI.Views
{
    /// <summary>
    /// Implemented by each editing page so that a presenter reaches its controls only through these
    /// members.
    /// </summary>
    public interface ITransformationView
    {
        /// <summary>
        /// Exposes Header, Preview, Configuration 
        /// </summary>
        PhoneApplicationPage Page { get; }

        /// <summary>
        /// Root grid of the view
        /// </summary>
        Grid TransformationGrid { get; }

        /// <summary>
        /// Exposes Configuration
        /// </summary>
        Panel ConfigurationPanel { get; }

        /// <summary>
        /// Exposes Preview
        /// </summary>
        Image PreviewImage { get; }

        /// <summary>
        /// Exposes the ApplicationBar
        /// </summary>
        ApplicationBar AppBar { get; }

        /// <summary>
        /// Exposes the GestureListener
        /// </summary>
        GestureListener GestureListener { get; }

        /// <summary>
        /// Exposes the Page Orientation
        /// </summary>
        PageOrientation PageOrientation { get; }

        /// <summary>
        /// The presenter reads and writes this bitmap through the view as the edited result.
        /// </summary>
        WriteableBitmap CurrentAfterPhoto { get; set; }
        /// <summary>
        /// Expects a percentage from 0 to 100.
        /// </summary>
        void SetProgress(int percentage);
        void HideHelp();

        /// <summary>
        /// Occurs when <see cref="Page"/> is rotated.
        /// </summary>
        event EventHandler<OrientationChangedEventArgs> PageOrientationChanged;
    }
}
