/*
 * Checks that a double, a Color and an enum, each written through its own Settings instance, read
 * back after the isolated-storage settings are unloaded, as after an app restart. A key prefix
 * made new on each run keeps values left from earlier runs from answering the reads.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Media;
using WP7.Cydemex.Utils;
using Xunit;

namespace WP7.Cydemex.Tests
{
    [Collection("UI")]
    public class SettingsTests
    {
        /// <summary>
        /// An empty subclass, used only to create Settings instances.
        /// </summary>
        private class RestartedSettings : Settings
        {
        }

        [Fact]
        public void ValuesWrittenBeforeARestartReadBackAfterIt()
        {
            string key = "SettingsTests" + Guid.NewGuid().ToString("N");
            Color color = Color.FromArgb(255, 10, 20, 30);
            new RestartedSettings().SetValue(key + "Amount", 12.5);
            new RestartedSettings().SetValue(key + "Color", color);
            new RestartedSettings().SetValue(key + "Alignment", HorizontalAlignment.Right);

            // The reads come after Unload from a new instance, so the values must have got past it
            // and not only sat in the object that wrote them.
            IsolatedStorageSettings.Unload();
            Settings fresh = new RestartedSettings();

            Assert.Equal(12.5, fresh.GetValue(key + "Amount", 0.0));
            Assert.Equal(color, fresh.GetValue(key + "Color", Colors.Black));
            Assert.Equal(HorizontalAlignment.Right, fresh.GetValue(key + "Alignment", HorizontalAlignment.Left));
        }
    }
}
