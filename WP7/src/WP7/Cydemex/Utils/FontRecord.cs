using System.Windows.Media;

namespace WP7.Cydemex.Utils
{
    /// <summary>
    /// One entry of FontLogics.Fonts: the name shown and the family it stands for.
    /// </summary>
    public class FontRecord
    {
        public string FontName { get; set; }

        public string FontFamilyName { get; set; }

        public FontFamily FontFamily { get; set; }
    }
}
