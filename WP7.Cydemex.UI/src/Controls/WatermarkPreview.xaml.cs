/*
 * Shows a private copy of a photo with a watermark drawn onto it and, when tapped, opens the
 * watermark page of the settings. The copy is made at construction, drawn on and shown once the
 * control loads, and handed to GCHelper when the control unloads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace WP7.Cydemex.UI.Controls
{
    public partial class WatermarkPreview : UserControl
    {
        #region Private Vars

        WriteableBitmap PreviewBitmap { get; set; }
        Watermark Watermark { get; set; }

        #endregion

        #region Constructor
        public WatermarkPreview(WriteableBitmap bitmap, Watermark watermark)
        {
            InitializeComponent();

            // The clone matters because Watermark.Render writes into the bitmap it is given;
            // without it the caller's image would carry the watermark too.
            PreviewBitmap = bitmap.Clone();
            Watermark = watermark;
        }
        #endregion

        #region Event Handler

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Watermark.Render(PreviewBitmap);

            Preview.Source = PreviewBitmap;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            //wir müssen die Bitmap freigeben.
            GCHelper.Collect(PreviewBitmap);

        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CydemexApplication.Instance.MainPage.NavigateToSettings(
                 CydemexSettings.SettingsPivot.Watermark);
        }

        #endregion
    }
}
