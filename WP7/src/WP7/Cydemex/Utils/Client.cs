using System.Reflection;
using System.Windows;

namespace WP7.Cydemex.Utils
{
    public static class Client
    {
        /// <summary>
        /// The version of the running application, e.g. "1.0.0.0".
        /// </summary>
        public static string GetVersion()
        {
            Assembly assembly = Application.Current != null ? Application.Current.GetType().Assembly : Assembly.GetExecutingAssembly();
            return assembly.GetName().Version.ToString();
        }
    }
}
