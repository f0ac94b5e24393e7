// Stand-in of the phone's licence: the application is a trial; only a test's own call sets it otherwise.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("WP7.Cydemex.Tests")]
[assembly: InternalsVisibleTo("PhoneHost")]

namespace Microsoft.Phone.Marketplace
{
    public sealed class LicenseInformation
    {
        private static bool _trial = true;

        public bool IsTrial()
        {
            return _trial;
        }

        /// <summary>
        /// For tests only: behave as bought (false) or as the trial (true).
        /// </summary>
        internal static void SetTrial(bool trial)
        {
            _trial = trial;
        }
    }
}
