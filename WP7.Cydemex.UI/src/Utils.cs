/*
 * Static helpers for the UI layer: an extension that tags an exception message with the app
 * version, the current view and the presenter for bug tracking; a reader that copies a whole
 * seekable stream into bytes; and a JPEG saver. The saver can rewrite EXIF metadata before it
 * passes the stream and a composed file name to a caller's action.
 */
using System;
using System.Device.Location;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Info;
using WP7.Cydemex.ExifLibrary;
using WP7.Cydemex.Imaging;
using System.Collections.Generic;
using System.ServiceModel;
using WP7.Cydemex.Utils;

namespace WP7.Cydemex.UI
{
    public static class Utils
    {
        #region Utils methods
        /// <summary>
        /// Produces "[vVERSION][VIEW &lt; PRESENTER] MESSAGE", keeping only the text after the
        /// presenter's last dot, e.g. "A.B.CropPresenter" becomes "CropPresenter"; with no
        /// presenter the " &lt; " part is left out.
        /// </summary>
        public static string FormatExceptionMessage(this Exception exception)
        {
            var presenter = string.Empty;

            try
            {
                if (CydemexApplication.Instance.MainPage.CurrentPresenter != null)
                {
                    presenter = CydemexApplication.Instance.MainPage.CurrentPresenter.ToString();
                    presenter = presenter.Substring(presenter.LastIndexOf('.') + 1);
                    presenter = " < " + presenter;
                }

                return string.Format(
                    "[v{0}][{1}] {2}", 
                    Client.GetVersion(),
                    CydemexApplication.Instance.MainPage.CurrentView.ToString() + presenter, 
                    exception.Message);
            }
            catch (Exception e)
            {
                // If building the text throws, the new exception's message is reported under the
                // name FormatExceptionMessage, and the original message is lost.
                return string.Format(
                    "[v{0}][{1}] {2}",
                    Client.GetVersion(),
                    "FormatExceptionMessage",
                    e.Message);
            }
        }

        /// <summary>
        /// Reads from the start whatever the current position, and rewinds again afterwards, so the
        /// stream must be seekable and report its Length.
        /// </summary>
        public static byte[] ReadStream(Stream stream)
        {
            var bytes = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(bytes, 0, (int)stream.Length);
            stream.Seek(0, SeekOrigin.Begin);

            return bytes;
        }

        #region SaveBitmap
        public static void SaveBitmap(WriteableBitmap bitmap, ExifFile exif, int quality, Action<MemoryStream, string> saveAction)
        {
            using (var jpgStream = new MemoryStream())
            {
                bitmap.SaveJpeg(jpgStream, bitmap.PixelWidth, bitmap.PixelHeight, 0, quality);
                jpgStream.Seek(0, SeekOrigin.Begin);
                var imageStream = jpgStream;

                try
                {
                    if (exif != null && AppSettings.Current.PersistExifData)
                    {
                        // The values are copied to a list first, so entries can be removed while
                        // iterating.
                        var properties = exif.Properties.Values.ToList();
                        foreach (var property in properties)
                        {
                            if (property.Tag.ToString().Contains("Thumbnail") ||
                                property.Tag == ExifTag.Software ||
                                property.Tag == ExifTag.Artist ||
                                property.Tag == ExifTag.PixelXDimension ||
                                property.Tag == ExifTag.PixelYDimension ||
                                property.Tag == ExifTag.Orientation)
                            {
                                // Thumbnail, software, artist, pixel-dimension and orientation
                                // tags are dropped; all but orientation are added again below,
                                // using this app's values and the bitmap's actual size.
                                exif.Properties.Remove(property.Tag);
                            }
                        }

                        exif.Thumbnail = null;
                        exif.Properties.Add(ExifTag.Software, new ExifAscii(ExifTag.Software, "Cydemex Photo Editor"));

                        if (!string.IsNullOrEmpty(AppSettings.Current.ArtistName))
                        {
                            exif.Properties.Add(ExifTag.Artist, new ExifAscii(ExifTag.Artist, AppSettings.Current.ArtistName));
                        }

                        exif.Properties.Add(ExifTag.PixelXDimension, new ExifUInt(ExifTag.PixelXDimension, Convert.ToUInt32(bitmap.PixelWidth)));
                        exif.Properties.Add(ExifTag.PixelYDimension, new ExifUInt(ExifTag.PixelYDimension, Convert.ToUInt32(bitmap.PixelHeight)));

                        // On success the saved stream replaces the plain JPEG; any EXIF failure is
                        // swallowed and the plain JPEG is saved instead.
                        imageStream = exif.SaveExifData(jpgStream);
                    }
                }
                catch (Exception)
                {
                }

                // The action must finish with the stream before it returns, since the stream is
                // disposed right after.
                using (imageStream)
                {
                    var filename = CydemexApplication.Instance.ComposeFileName();
                    saveAction.Invoke(imageStream, filename);
                }
            }
        }
        #endregion
        #endregion
    }
}
