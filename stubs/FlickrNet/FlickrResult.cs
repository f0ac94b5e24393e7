// Stand-in of FlickrNet's result types: what a call hands its callback.
namespace FlickrNet
{
    /// <summary>
    /// The outcome of an asynchronous call: Result, or Error when it failed.
    /// </summary>
    public class FlickrResult<T>
    {
        public T Result { get; set; }

        public Exception Error { get; set; }

        public bool HasError
        {
            get { return Error != null; }
        }
    }

    /// <summary>
    /// The reply of the auth calls.
    /// </summary>
    public class Auth
    {
        public string Token { get; set; }
    }

    /// <summary>
    /// An error Flickr answered (&lt;err code msg&gt;).
    /// </summary>
    public class FlickrApiException : Exception
    {
        public FlickrApiException(int code, string message)
            : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    /// <summary>
    /// Permission asked at sign-in; sent as its lower-case name.
    /// </summary>
    public enum AuthLevel
    {
        Write
    }

    /// <summary>
    /// Flickr's content_type value.
    /// </summary>
    public enum ContentType
    {
        Photo = 1
    }

    /// <summary>
    /// Flickr's safety_level value; None sends none.
    /// </summary>
    public enum SafetyLevel
    {
        None = 0
    }

    /// <summary>
    /// Flickr's hidden value; None sends none.
    /// </summary>
    public enum HiddenFromSearch
    {
        None = 0
    }
}
