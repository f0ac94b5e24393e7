// Stand-in replacement of the outside ExifLibrary: the EXIF block (APP1 segment) of a JPEG file, read and written.
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace WP7.Cydemex.ExifLibrary
{
    /// <summary>
    /// Reads the EXIF block of a JPEG into Properties and writes it back as a new big-endian APP1
    /// segment. Read walks the marker segments before the scan and takes the first Exif APP1. It
    /// parses IFD0, the Exif, GPS and Interop IFDs it points to, and IFD1 with its thumbnail,
    /// keying each entry by its IFD base plus tag number. SaveExifData copies the JPEG, drops old
    /// Exif segments and inserts the new one before the first segment that is not APP0. WriteApp1
    /// writes each pointer as zero, then Patch sets it to the stream's end just before the IFD it
    /// names is written.
    /// </summary>
    public class ExifFile
    {
        private const int Ifd0 = 100000, ExifIfd = 200000, GpsIfd = 300000, InteropIfd = 400000, FirstIfd = 500000;
        private const ushort ExifPointer = 0x8769, GpsPointer = 0x8825, InteropPointer = 0xA005;
        private const ushort ThumbnailOffset = 0x201, ThumbnailLength = 0x202;
        private const int NextIfd = -1;
        private static readonly byte[] ExifHeader = Encoding.ASCII.GetBytes("Exif\0\0");

        private byte[] tiff;
        private bool littleEndian;

        private ExifFile()
        {
            Properties = new Dictionary<ExifTag, ExifProperty>();
        }

        public Dictionary<ExifTag, ExifProperty> Properties { get; private set; }

        /// <summary>The thumbnail JPEG of IFD1, or null.</summary>
        public byte[] Thumbnail { get; set; }

        #region Reading
        /// <summary>Reads the EXIF properties of a JPEG stream; a JPEG without them gives none.</summary>
        public static ExifFile Read(Stream stream)
        {
            var jpeg = new MemoryStream();
            stream.CopyTo(jpeg);
            var file = new ExifFile();
            foreach (var segment in Segments(jpeg.ToArray()))
            {
                if (IsExif(segment))
                {
                    file.tiff = segment.Skip(4 + ExifHeader.Length).ToArray();
                    file.littleEndian = file.tiff[0] == 'I';
                    int next = file.ReadIfd((int)file.U32(4), Ifd0);
                    if (next != 0)
                        file.ReadIfd(next, FirstIfd);
                    break;
                }
            }
            return file;
        }

        private ushort U16(int offset)
        {
            var span = tiff.AsSpan(offset);
            return littleEndian ? BinaryPrimitives.ReadUInt16LittleEndian(span) : BinaryPrimitives.ReadUInt16BigEndian(span);
        }

        private uint U32(int offset)
        {
            var span = tiff.AsSpan(offset);
            return littleEndian ? BinaryPrimitives.ReadUInt32LittleEndian(span) : BinaryPrimitives.ReadUInt32BigEndian(span);
        }

        /// <summary>Reads one IFD and the IFDs it points to; returns the offset of the next IFD.</summary>
        private int ReadIfd(int offset, int ifd)
        {
            int count = U16(offset);
            int thumbnailOffset = 0;
            for (int i = 0; i < count; i++)
            {
                int entry = offset + 2 + i * 12;
                ushort tag = U16(entry), type = U16(entry + 2);
                if (type == 0 || type >= ExifProperty.TypeSizes.Length)
                    continue;
                int size = ExifProperty.TypeSizes[type] * (int)U32(entry + 4);
                int at = size <= 4 ? entry + 8 : (int)U32(entry + 8);
                var data = tiff.AsSpan(at, size).ToArray();

                // Stored big-endian: each number of the value is reversed from a little-endian file.
                int unit = type == ExifProperty.Rational || type == 10 ? 4 : ExifProperty.TypeSizes[type];
                if (littleEndian && unit > 1)
                {
                    for (int j = 0; j < size; j += unit)
                        Array.Reverse(data, j, unit);
                }
                uint number = size == 4 ? BinaryPrimitives.ReadUInt32BigEndian(data) : 0;

                if (ifd == Ifd0 && tag == ExifPointer)
                    ReadIfd((int)number, ExifIfd);
                else if (ifd == Ifd0 && tag == GpsPointer)
                    ReadIfd((int)number, GpsIfd);
                else if (ifd == ExifIfd && tag == InteropPointer)
                    ReadIfd((int)number, InteropIfd);
                else if (ifd == FirstIfd && tag == ThumbnailOffset)
                    thumbnailOffset = (int)number;
                else if (ifd == FirstIfd && tag == ThumbnailLength)
                    Thumbnail = new byte[number];
                else
                    Properties[(ExifTag)(ifd + tag)] = ExifProperty.Create((ExifTag)(ifd + tag), type, data);
            }
            if (Thumbnail != null && ifd == FirstIfd)
                Array.Copy(tiff, thumbnailOffset, Thumbnail, 0, Thumbnail.Length);
            return (int)U32(offset + 2 + count * 12);
        }
        #endregion

        #region Writing
        /// <summary>
        /// Returns a new JPEG stream: the given JPEG with its EXIF segment replaced by these
        /// properties (placed after the SOI marker and any JFIF APP0 segment).
        /// </summary>
        public MemoryStream SaveExifData(MemoryStream jpegStream)
        {
            var jpeg = jpegStream.ToArray();
            var output = new MemoryStream();
            output.Write(jpeg, 0, 2);
            bool written = false;
            int position = 2;
            foreach (var segment in Segments(jpeg))
            {
                position += segment.Length;
                if (!written && segment[1] != 0xE0)
                {
                    WriteApp1(output);
                    written = true;
                }
                if (!IsExif(segment))
                    output.Write(segment, 0, segment.Length);
            }
            if (!written)
                WriteApp1(output);
            // The scan and everything after it are copied unchanged.
            output.Write(jpeg, position, jpeg.Length - position);
            output.Seek(0, SeekOrigin.Begin);
            return output;
        }

        private void WriteApp1(MemoryStream output)
        {
            var tiff = new MemoryStream();
            tiff.Write(new byte[] { (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8 }, 0, 8);
            bool hasGps = Has(GpsIfd), hasInterop = Has(InteropIfd), hasExif = hasInterop || Has(ExifIfd);
            var ifd0 = WriteIfd(tiff, Ifd0, hasExif ? Pointer(ExifPointer) : null, hasGps ? Pointer(GpsPointer) : null);
            if (hasExif)
            {
                Patch(tiff, ifd0[ExifPointer]);
                var exif = WriteIfd(tiff, ExifIfd, hasInterop ? Pointer(InteropPointer) : null);
                if (hasInterop)
                {
                    Patch(tiff, exif[InteropPointer]);
                    WriteIfd(tiff, InteropIfd);
                }
            }
            if (hasGps)
            {
                Patch(tiff, ifd0[GpsPointer]);
                WriteIfd(tiff, GpsIfd);
            }
            if (Has(FirstIfd) || Thumbnail != null)
            {
                Patch(tiff, ifd0[NextIfd]);
                var first = Thumbnail == null ? WriteIfd(tiff, FirstIfd) :
                    WriteIfd(tiff, FirstIfd, Pointer(ThumbnailOffset), new ExifUInt((ExifTag)(FirstIfd + ThumbnailLength), (uint)Thumbnail.Length));
                if (Thumbnail != null)
                {
                    Patch(tiff, first[ThumbnailOffset]);
                    tiff.Write(Thumbnail, 0, Thumbnail.Length);
                }
            }

            int length = 2 + ExifHeader.Length + (int)tiff.Length;
            if (length > ushort.MaxValue)
                throw new InvalidDataException("The EXIF data do not fit in one APP1 segment.");
            output.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }, 0, 4);
            output.Write(ExifHeader, 0, ExifHeader.Length);
            tiff.WriteTo(output);
        }

        private bool Has(int ifd)
        {
            return Properties.Keys.Any(tag => (int)tag / 100000 * 100000 == ifd);
        }

        private static ExifProperty Pointer(ushort tag)
        {
            return new ExifUInt((ExifTag)tag, 0);
        }

        /// <summary>
        /// Writes the properties of one IFD with the extra entries given (null ones skipped), then
        /// the values longer than four bytes. Returns where each entry's value field and the
        /// next-IFD link (key NextIfd) were written, for patching offsets in later.
        /// </summary>
        private Dictionary<int, long> WriteIfd(MemoryStream tiff, int ifd, params ExifProperty[] extra)
        {
            var entries = Properties.Values.Where(p => (int)p.Tag / 100000 * 100000 == ifd)
                .Concat(extra.Where(p => p != null))
                .Select(p => new { Tag = (ushort)((int)p.Tag % 100000), p.Type, Data = p.Data })
                .OrderBy(e => e.Tag).ToList();
            var positions = new Dictionary<int, long>();
            long dataOffset = tiff.Position + 2 + entries.Count * 12 + 4;
            var buffer = new byte[12];
            BinaryPrimitives.WriteUInt16BigEndian(buffer, (ushort)entries.Count);
            tiff.Write(buffer, 0, 2);
            foreach (var entry in entries)
            {
                Array.Clear(buffer);
                BinaryPrimitives.WriteUInt16BigEndian(buffer, entry.Tag);
                BinaryPrimitives.WriteUInt16BigEndian(buffer.AsSpan(2), entry.Type);
                BinaryPrimitives.WriteUInt32BigEndian(buffer.AsSpan(4), (uint)(entry.Data.Length / ExifProperty.TypeSizes[entry.Type]));
                positions[entry.Tag] = tiff.Position + 8;
                if (entry.Data.Length <= 4)
                {
                    entry.Data.CopyTo(buffer, 8);
                }
                else
                {
                    BinaryPrimitives.WriteUInt32BigEndian(buffer.AsSpan(8), (uint)dataOffset);
                    dataOffset += entry.Data.Length + (entry.Data.Length & 1);
                }
                tiff.Write(buffer, 0, 12);
            }
            positions[NextIfd] = tiff.Position;
            tiff.Write(new byte[4], 0, 4);
            foreach (var entry in entries.Where(e => e.Data.Length > 4))
            {
                tiff.Write(entry.Data, 0, entry.Data.Length);
                // Values and IFDs start on even offsets.
                if ((entry.Data.Length & 1) == 1)
                    tiff.WriteByte(0);
            }
            return positions;
        }

        /// <summary>Writes the current end of the stream, where the next block goes, at position.</summary>
        private static void Patch(MemoryStream tiff, long position)
        {
            var offset = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(offset, (uint)tiff.Length);
            long end = tiff.Position;
            tiff.Position = position;
            tiff.Write(offset, 0, 4);
            tiff.Position = end;
        }
        #endregion

        #region JPEG segments
        /// <summary>
        /// The marker segments between SOI and the start of scan, each with its marker and length
        /// bytes.
        /// </summary>
        private static IEnumerable<byte[]> Segments(byte[] jpeg)
        {
            if (jpeg.Length < 4 || jpeg[0] != 0xFF || jpeg[1] != 0xD8)
                throw new InvalidDataException("Not a JPEG file.");
            int position = 2;
            while (position + 4 <= jpeg.Length && jpeg[position] == 0xFF && jpeg[position + 1] != 0xDA)
            {
                int length = 2 + (jpeg[position + 2] << 8 | jpeg[position + 3]);
                yield return jpeg.AsSpan(position, length).ToArray();
                position += length;
            }
        }

        private static bool IsExif(byte[] segment)
        {
            return segment[1] == 0xE1 && segment.AsSpan(4).StartsWith(ExifHeader);
        }
        #endregion
    }
}
