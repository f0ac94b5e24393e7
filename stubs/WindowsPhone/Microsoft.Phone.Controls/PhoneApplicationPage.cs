// Stand-in of the phone's page: keeps its state, orientation and application bar; the host raises its Back key.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation
    {
        None = 0,
        Portrait = 1,
        Landscape = 2,
        PortraitUp = 5,
        PortraitDown = 9,
        LandscapeLeft = 18,
        LandscapeRight = 34
    }

    public enum SupportedPageOrientation
    {
        Portrait = 1,
        Landscape = 2,
        PortraitOrLandscape = 3
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; private set; }
    }

    public partial class PhoneApplicationPage : UserControl
    {
        private readonly Dictionary<string, object> _state = new Dictionary<string, object>();
        private PageOrientation _orientation = PageOrientation.PortraitUp;

        /// <summary>
        /// Here State can be used at any time. The phone's page throws InvalidOperationException
        /// when State is used outside its navigation to and from the page.
        /// </summary>
        public IDictionary<string, object> State
        {
            get { return _state; }
        }

        public IApplicationBar ApplicationBar { get; set; }

        /// <summary>
        /// Left unset, this is 0, which is none of the enum's members; the phone's page defaults to
        /// Portrait.
        /// </summary>
        public SupportedPageOrientation SupportedOrientations { get; set; }

        public PageOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    OnOrientationChanged(new OrientationChangedEventArgs(value));
                }
            }
        }

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            if (OrientationChanged != null)
            {
                OrientationChanged(this, e);
            }
        }

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
            if (BackKeyPress != null)
            {
                BackKeyPress(this, e);
            }
        }

        /// <summary>
        /// The host's hardware Back: true when the page cancelled it (the app stays).
        /// </summary>
        public bool RaiseBackKeyPress()
        {
            CancelEventArgs e = new CancelEventArgs();
            OnBackKeyPress(e);
            return e.Cancel;
        }
    }
}
