namespace WP7.Cydemex.Sharing
{
    /// <summary>
    /// Enum describing what type of task a WorkItem is
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// Multipart file upload
        /// </summary>
        FileUpload,

        /// <summary>
        /// Currently not in use
        /// </summary>
        Get,

        /// <summary>
        /// Currently not in use
        /// </summary>
        Post
    }
}
