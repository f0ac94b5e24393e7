// Stand-in replacement of the outside ExifLibrary: EXIF properties and how their values are stored.
using System.Buffers.Binary;
using System.Text;

namespace WP7.Cydemex.ExifLibrary
{
    /// <summary>
    /// One IFD entry. Entries of types the program does not use keep their TIFF type and raw bytes
    /// (big-endian) so they are written back as read.
    /// </summary>
    public class ExifProperty
    {
        /// <summary>Bytes per count of each TIFF type, by type number.</summary>
        internal static readonly int[] TypeSizes = { 0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8 };

        internal const ushort Ascii = 2, Long = 4, Rational = 5;

        internal ExifProperty(ExifTag tag, ushort type, object value)
        {
            Tag = tag;
            Type = type;
            Value = value;
        }

        public ExifTag Tag { get; private set; }

        public object Value { get; private set; }

        internal ushort Type { get; private set; }

        /// <summary>The value as stored in the file, big-endian.</summary>
        internal virtual byte[] Data
        {
            get { return (byte[])Value; }
        }

        /// <summary>Makes the typed property the program reads for a tag from its stored bytes.</summary>
        internal static ExifProperty Create(ExifTag tag, ushort type, byte[] data)
        {
            if (tag == ExifTag.GPSLatitudeRef && type == Ascii && data.Length > 0)
                return new ExifEnumProperty<GpsLatitudeRef>(tag, (GpsLatitudeRef)data[0]);
            if (tag == ExifTag.GPSLongitudeRef && type == Ascii && data.Length > 0)
                return new ExifEnumProperty<GpsLongitudeRef>(tag, (GpsLongitudeRef)data[0]);
            if ((tag == ExifTag.GPSLatitude || tag == ExifTag.GPSLongitude) && type == Rational && data.Length == 24)
            {
                var parts = new MathEx.UFraction32[3];
                for (int i = 0; i < 3; i++)
                {
                    parts[i] = new MathEx.UFraction32(BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(i * 8)),
                        BinaryPrimitives.ReadUInt32BigEndian(data.AsSpan(i * 8 + 4)));
                }
                return new GpsLatitudeLongitude(tag, parts);
            }
            if (type == Ascii)
            {
                int end = Array.IndexOf(data, (byte)0);
                return new ExifAscii(tag, Encoding.UTF8.GetString(data, 0, end < 0 ? data.Length : end));
            }
            if (type == Long && data.Length == 4)
                return new ExifUInt(tag, BinaryPrimitives.ReadUInt32BigEndian(data));
            return new ExifProperty(tag, type, data);
        }
    }

    public class ExifAscii : ExifProperty
    {
        public ExifAscii(ExifTag tag, string value)
            : base(tag, Ascii, value)
        {
        }

        internal override byte[] Data
        {
            get { return Encoding.UTF8.GetBytes((string)Value + "\0"); }
        }
    }

    public class ExifUInt : ExifProperty
    {
        public ExifUInt(ExifTag tag, uint value)
            : base(tag, Long, value)
        {
        }

        internal override byte[] Data
        {
            get
            {
                var bytes = new byte[4];
                BinaryPrimitives.WriteUInt32BigEndian(bytes, (uint)Value);
                return bytes;
            }
        }
    }

    /// <summary>An enumerated value stored as its one ASCII letter (the GPS reference tags).</summary>
    public class ExifEnumProperty<T> : ExifProperty where T : struct, Enum
    {
        public ExifEnumProperty(ExifTag tag, T value)
            : base(tag, Ascii, value)
        {
        }

        internal override byte[] Data
        {
            get { return new byte[] { Convert.ToByte(Value), 0 }; }
        }
    }

    /// <summary>A GPS latitude or longitude as three rationals: degrees, minutes, seconds.</summary>
    public class GpsLatitudeLongitude : ExifProperty
    {
        public GpsLatitudeLongitude(ExifTag tag, MathEx.UFraction32[] value)
            : base(tag, Rational, value)
        {
        }

        private MathEx.UFraction32[] Parts
        {
            get { return (MathEx.UFraction32[])Value; }
        }

        public MathEx.UFraction32 Degrees
        {
            get { return Parts[0]; }
        }

        public MathEx.UFraction32 Minutes
        {
            get { return Parts[1]; }
        }

        public MathEx.UFraction32 Seconds
        {
            get { return Parts[2]; }
        }

        internal override byte[] Data
        {
            get
            {
                var bytes = new byte[Parts.Length * 8];
                for (int i = 0; i < Parts.Length; i++)
                {
                    BinaryPrimitives.WriteUInt32BigEndian(bytes.AsSpan(i * 8), Parts[i].Numerator);
                    BinaryPrimitives.WriteUInt32BigEndian(bytes.AsSpan(i * 8 + 4), Parts[i].Denominator);
                }
                return bytes;
            }
        }
    }
}
