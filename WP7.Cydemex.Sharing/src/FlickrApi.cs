using FlickrNet;

namespace WP7.Cydemex.Sharing
{
    /// <summary>
    /// Flickr api used to get, post and delete photo's and metadata
    /// </summary>
    public static class FlickrApi
    {
        /// <summary>
        /// Created lazily and shared by every caller of Instance.
        /// </summary>
        private static Flickr _flickrInstance;

        /// <summary>
        /// Get an instance of the flickr class in the FlickrNetWP7 assembly
        /// </summary>
        public static Flickr Instance
        {
            get
            {
                // The check is not locked, so two threads reading Instance at the same moment
                // could each create a Flickr instance.
                if (_flickrInstance == null)
                {
                    _flickrInstance = new Flickr();
                }
                return _flickrInstance;
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        static FlickrApi()
        {}
    }
}
