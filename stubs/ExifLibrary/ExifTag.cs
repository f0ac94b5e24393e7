// Stand-in replacement of the outside ExifLibrary: the tags the program names and the GPS reference values.
namespace WP7.Cydemex.ExifLibrary
{
    /// <summary>
    /// An EXIF tag: the base of its IFD (IFD0 100000, Exif 200000, GPS 300000, Interop 400000,
    /// IFD1 500000) plus the tag number. Other tags read from a file keep that value without a name.
    /// </summary>
    public enum ExifTag
    {
        // IFD0
        Orientation = 100274,
        Software = 100305,
        Artist = 100315,

        // Exif IFD
        PixelXDimension = 240962,
        PixelYDimension = 240963,

        // GPS IFD
        GPSLatitudeRef = 300001,
        GPSLatitude = 300002,
        GPSLongitudeRef = 300003,
        GPSLongitude = 300004,

        // IFD1, which describes the thumbnail
        ThumbnailImageWidth = 500256,
        ThumbnailImageLength = 500257,
        ThumbnailCompression = 500259,
        ThumbnailOrientation = 500274,
        ThumbnailXResolution = 500282,
        ThumbnailYResolution = 500283,
        ThumbnailResolutionUnit = 500296,
    }

    /// <summary>Values of GPSLatitudeRef, stored as the ASCII letter.</summary>
    public enum GpsLatitudeRef
    {
        North = 'N',
        South = 'S',
    }

    /// <summary>Values of GPSLongitudeRef, stored as the ASCII letter.</summary>
    public enum GpsLongitudeRef
    {
        East = 'E',
        West = 'W',
    }
}
