/*
 * Round-trips EXIF metadata through ExifFile on small JPEGs made in memory with SkiaSharp.
 * MakeJpeg supplies a 16 by 8 JPEG stream. Properties are added to the ExifFile read from it, and
 * SaveExifData writes a new stream. Reload rewinds that stream and reads it back, so the
 * assertions see what was saved. Position and Degrees split decimal degrees into three unsigned
 * fractions and join them again, and the sign is carried only by the hemisphere reference tags.
 * The second test saves twice, then checks that the result holds a single EXIF header and no
 * thumbnail.
 */
using System.IO;
using System.Linq;
using System.Text;
using SkiaSharp;
using WP7.Cydemex.ExifLibrary;
using Xunit;

namespace WP7.Cydemex.Tests
{
    public class ExifTests
    {
        private static MemoryStream MakeJpeg()
        {
            using (var bitmap = new SKBitmap(16, 8))
            {
                bitmap.Erase(SKColors.CornflowerBlue);
                using (var image = SKImage.FromBitmap(bitmap))
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
                {
                    // ToArray copies the encoded bytes, so the stream outlives the disposed SKData
                    // and starts at position 0 for ExifFile.Read.
                    return new MemoryStream(data.ToArray());
                }
            }
        }

        /// <summary>Degrees, whole minutes and fractional seconds, split as PhotoGpsMap.OKButton_Click does.</summary>
        private static GpsLatitudeLongitude Position(ExifTag tag, double value)
        {
            // The sign is dropped because UFraction32 is unsigned, so south and west live only in
            // the reference tags. For -33.8568 this gives deg 33, min (int)51.408 = 51 and sec
            // (0.8568 - 0.85) * 3600 = 24.48.
            value = Math.Abs(value);
            double deg = (int)value;
            double min = (int)((value - deg) * 60);
            double sec = (value - deg - min / 60) * 3600;
            return new GpsLatitudeLongitude(tag, new[] { new MathEx.UFraction32((uint)deg, 1), new MathEx.UFraction32((uint)min, 1), new MathEx.UFraction32(sec) });
        }

        /// <summary>Back to decimal degrees, as PhotoInformation.LoadGpsLocation does.</summary>
        internal static double Degrees(ExifProperty property)
        {
            var position = (GpsLatitudeLongitude)property;
            // Each numerator is cast to double before dividing, so fractional seconds keep their
            // remainder: 33/1 + 51/1/60 + 24.48/3600 gives 33.8568 again, always positive.
            return (double)position.Degrees.Numerator / position.Degrees.Denominator
                + (double)position.Minutes.Numerator / position.Minutes.Denominator / 60
                + (double)position.Seconds.Numerator / position.Seconds.Denominator / 3600;
        }

        private static ExifFile Reload(MemoryStream jpeg)
        {
            // Rewinds so ExifFile.Read starts at the first byte, whatever position SaveExifData
            // left the stream at.
            jpeg.Seek(0, SeekOrigin.Begin);
            return ExifFile.Read(jpeg);
        }

        [Fact]
        public void SavedExifDataReadsBackAndTheJpegStillDecodes()
        {
            var jpeg = MakeJpeg();
            var exif = ExifFile.Read(jpeg);
            // These go in under numeric tags. The assertions expect the first two back under the
            // named Software and Artist keys, and the other two under the same numbers with their
            // unsigned values.
            exif.Properties.Add((ExifTag)100305, new ExifAscii((ExifTag)100305, "Cydemex Photo Editor"));
            exif.Properties.Add((ExifTag)100315, new ExifAscii((ExifTag)100315, "Ann Artist"));
            exif.Properties.Add((ExifTag)240962, new ExifUInt((ExifTag)240962, 16u));
            exif.Properties.Add((ExifTag)240963, new ExifUInt((ExifTag)240963, 8u));
            exif.Properties.Add(ExifTag.GPSLatitude, Position(ExifTag.GPSLatitude, -33.8568));
            exif.Properties.Add(ExifTag.GPSLatitudeRef, new ExifEnumProperty<GpsLatitudeRef>(ExifTag.GPSLatitudeRef, GpsLatitudeRef.South));
            exif.Properties.Add(ExifTag.GPSLongitude, Position(ExifTag.GPSLongitude, 151.2153));
            exif.Properties.Add(ExifTag.GPSLongitudeRef, new ExifEnumProperty<GpsLongitudeRef>(ExifTag.GPSLongitudeRef, GpsLongitudeRef.East));

            var saved = exif.SaveExifData(jpeg);
            var read = Reload(saved);

            Assert.Equal("Cydemex Photo Editor", read.Properties[ExifTag.Software].Value as string);
            Assert.Equal("Ann Artist", read.Properties[ExifTag.Artist].Value as string);
            Assert.Equal(16u, read.Properties[(ExifTag)240962].Value);
            Assert.Equal(8u, read.Properties[(ExifTag)240963].Value);
            // Six decimals allow for the seconds being held as a fraction built from the double
            // 24.48 in Position.
            Assert.Equal(33.8568, Degrees(read.Properties[ExifTag.GPSLatitude]), 6);
            Assert.Equal(GpsLatitudeRef.South, (GpsLatitudeRef)read.Properties[ExifTag.GPSLatitudeRef].Value);
            Assert.Equal(151.2153, Degrees(read.Properties[ExifTag.GPSLongitude]), 6);
            Assert.Equal(GpsLongitudeRef.East, (GpsLongitudeRef)read.Properties[ExifTag.GPSLongitudeRef].Value);
            // Decoding the saved bytes at 16 by 8 shows the inserted EXIF segment left the image
            // data readable.
            using (var decoded = SKBitmap.Decode(saved.ToArray()))
            {
                Assert.Equal(16, decoded.Width);
                Assert.Equal(8, decoded.Height);
            }
        }

        [Fact]
        public void SavingAgainReplacesTheExifSegmentAndDropsTheThumbnail()
        {
            var jpeg = MakeJpeg();
            var exif = ExifFile.Read(jpeg);
            exif.Properties.Add(ExifTag.Software, new ExifAscii(ExifTag.Software, "Camera"));
            exif.Properties.Add(ExifTag.ThumbnailCompression, new ExifUInt(ExifTag.ThumbnailCompression, 6u));
            // The whole original JPEG serves as the thumbnail, and ToArray returns every byte
            // whatever the stream position.
            exif.Thumbnail = jpeg.ToArray();
            var first = exif.SaveExifData(jpeg);

            // Utils.SaveBitmap's removal of thumbnail tags before the tags it writes again.
            var read = Reload(first);
            Assert.Equal(jpeg.ToArray(), read.Thumbnail);
            // ToList takes a snapshot so Remove can change the collection inside the loop.
            foreach (var property in read.Properties.Values.ToList())
            {
                // Tags are matched by enum name, so each tag whose name contains Thumbnail goes,
                // along with the tag re-added below with the editor name.
                if (property.Tag.ToString().Contains("Thumbnail") || (int)property.Tag == 100305)
                    read.Properties.Remove(property.Tag);
            }
            read.Thumbnail = null;
            read.Properties.Add((ExifTag)100305, new ExifAscii((ExifTag)100305, "Cydemex Photo Editor"));
            var second = read.SaveExifData(first);

            // Latin1 maps each byte to one char, so string searches find byte sequences at their
            // byte offsets. An equal first and last index means one header, and the reload below
            // shows it is there.
            var bytes = Encoding.Latin1.GetString(second.ToArray());
            Assert.Equal(bytes.IndexOf("Exif\0\0"), bytes.LastIndexOf("Exif\0\0"));
            var again = Reload(second);
            Assert.Equal("Cydemex Photo Editor", again.Properties[ExifTag.Software].Value as string);
            Assert.Null(again.Thumbnail);
            Assert.DoesNotContain(ExifTag.ThumbnailCompression, again.Properties.Keys);
            Assert.NotNull(SKBitmap.Decode(second.ToArray()));
        }
    }
}
