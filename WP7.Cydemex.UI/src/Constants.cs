/*
 * Holds compile-time constants for the UI: two dimension limits and the category, action and label
 * strings used to tag analytics events, each named with a CATEGORY_, ACTION_ or LABEL_ prefix.
 */
using System.IO.IsolatedStorage;
using Microsoft.Phone.Info;

namespace WP7.Cydemex.UI
{
    public static class Constants
    {
        /// <summary>
        /// The optimized limit is below MAX_DIMENSION; being const, both values are copied into
        /// calling code at build time, so changing them needs a rebuild of every assembly that
        /// reads them.
        /// </summary>
        public const int MAX_OPTIMIZED_DIMENSION = 2000;
        public const int MAX_DIMENSION = 5000;

        #region ANALYTICS
        /// <summary>
        /// Each ACTION_ and LABEL_ string is grouped under the CATEGORY_ it goes with.
        /// </summary>
        public const string CATEGORY_LAUNCH = "Launch";
        public const string LABEL_LAUNCH_IS_PAID = "Is Paid";

        public const string CATEGORY_IO = "IO";

        public const string ACTION_IO_OPEN_PHOTO = "Open Photo";
        public const string ACTION_IO_PICTURES_HUB = "Pictures Hub";
        public const string ACTION_IO_SHARE_PICKER = "Share Picker";
        public const string ACTION_IO_SAVE = "Save Photo";


        public const string LABEL_IO_MEGAPIXELS = "Megapixels";

        public const string CATEGORY_SHARE = "Share";

        public const string ACTION_SHARE_TO_FACEBOOK = "Facebook";

        public const string ACTION_SHARE_TO_FLICKR = "Flickr";

        public const string ACTION_SHARE_TO_TWITTER = "Twitter";

        public const string CATEGORY_GENERAL = "General";

        public const string ACTION_GENERAL_MAPS = "Maps";

        public const string ACTION_GENERAL_EDIT_GPS = "Edit GPS";

        public const string ACTION_GENERAL_BUY = "Buying";

        public const string ACTION_GENERAL_ZOOM = "Zoom";

        public const string CATEGORY_IMAGE = "Image";

        public const string CATEGORY_ADJUSTMENT = "Adjustment";

        public const string CATEGORY_EFFECT = "Effect";

        public const string CATEGORY_FILTER = "Filter";

        /// <summary>
        /// This label follows the image, adjustment, effect and filter categories rather than a
        /// single one.
        /// </summary>
        public const string LABEL_TRANSFORMATION_ELAPSED_TIME = "Elapsed Time";

        public const string CATEGORY_BUG = "Bug";

        public const string ACTION_BUG_UNHANDLED = "Unhandled";

        #endregion
    }
}
