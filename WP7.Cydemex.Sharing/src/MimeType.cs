namespace WP7.Cydemex.Sharing
{
    /// <summary>
    /// Type safe way of working with mimetypes, for the providers
    /// where a string litteral has to be passed along
    /// </summary>
    public enum MimeType
    {
        /// <summary>
        /// The .jpg or .jpeg fileformat
        /// </summary>
        Jpeg,

        /// <summary>
        /// The .png fileformat
        /// </summary>
        Png
    }
}
