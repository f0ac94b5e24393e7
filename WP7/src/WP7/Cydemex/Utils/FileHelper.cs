namespace WP7.Cydemex.Utils
{
    public static class FileHelper
    {
        private static readonly char[] InvalidChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        /// <summary>
        /// True when the text can stand in a file name; the empty text is valid (no prefix).
        /// </summary>
        public static bool IsValidFilename(string fileName)
        {
            if (fileName == null)
            {
                return false;
            }

            foreach (char c in fileName)
            {
                if (c < ' ' || System.Array.IndexOf(InvalidChars, c) >= 0)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
