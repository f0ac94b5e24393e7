/*
 * Carries the row index of a changed configuration and its new value to ConfigurationUpdated
 * listeners.
 */
using System;

namespace WP7.Cydemex.Controls
{
    public class ConfigurationUpdatedEventArgs : EventArgs
    {
        public ConfigurationUpdatedEventArgs(int index, object newValue)
        {
            Index = index;
            NewValue = newValue;
        }

        public int Index { get; private set; }
        public object NewValue { get; private set; }
    }
}
