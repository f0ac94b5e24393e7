// Stand-in of the phone's picture library: a saved picture is written into the folder the host sets (--pictures).
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Picture
    {
        internal Picture(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class MediaLibrary : IDisposable
    {
        private static string _folder = Path.Combine(Path.GetTempPath(), "WP7Pictures");

        /// <summary>
        /// Where saved pictures go; the host sets it.
        /// </summary>
        public static string PicturesFolder
        {
            get { return _folder; }
            set { _folder = value; }
        }

        public Picture SavePicture(string name, Stream source)
        {
            Directory.CreateDirectory(_folder);
            string path = Path.Combine(_folder, Path.GetFileName(name));

            using (FileStream file = File.Create(path))
            {
                source.CopyTo(file);
            }

            Console.WriteLine("MediaLibrary: saved {0}", path);
            return new Picture(name);
        }

        public Picture SavePicture(string name, byte[] source)
        {
            return SavePicture(name, new MemoryStream(source));
        }

        public void Dispose()
        {
        }
    }
}
