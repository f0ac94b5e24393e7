/*
 * Extension methods save and read back values by key in a page's State dictionary.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public static class PhoneApplicationPageExtensions
    {
        public static void SaveState(this PhoneApplicationPage phoneApplicationPage, string key, object value)
        {
            // Removing first lets a repeated key replace its old value instead of being added
            // twice.
            if (phoneApplicationPage.State.ContainsKey(key))
            {
                phoneApplicationPage.State.Remove(key);
            }
            phoneApplicationPage.State.Add(key, value);
        }

        public static T LoadState<T>(this PhoneApplicationPage phoneApplicationPage, string key)
            where T : class
        {
            if (phoneApplicationPage.State.ContainsKey(key))
            {
                // The cast throws if the stored value is not a T; a missing key returns null
                // instead.
                return (T)phoneApplicationPage.State[key];
            }
            else
            {
                return null;
            }
        }
    }
}
