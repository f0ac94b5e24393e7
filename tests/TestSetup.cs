using System.IO;
using System.Runtime.CompilerServices;

namespace WP7.Cydemex.Tests
{
    internal static class TestSetup
    {
        /// <summary>
        /// Each run starts with the phone's settings store empty, as on a phone the app was just
        /// installed on.
        /// </summary>
        [ModuleInitializer]
        internal static void FreshSettingsStore()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "cydemex-tests-" + Guid.NewGuid().ToString("N")));
        }
    }
}
