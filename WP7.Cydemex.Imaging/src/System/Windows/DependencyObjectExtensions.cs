using System;
using System.Windows;
using System.Threading;

namespace System.Windows
{
    /// <summary>
    /// Reads and writes dependency properties from any thread.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// The Dispatcher deadlock timeout in milliseconds.
        /// </summary>
        public const int DISPATCHER_TIMEOUT = 1000;
        /// <summary>
        /// Call GetValue safely
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject</param>
        /// <param name="property">The DependencyProperty</param>
        /// <returns>The property value if the method execution succeded or null otherwise.</returns>
        public static object GetValueSafe(this DependencyObject dependencyObject, DependencyProperty property)
        {
            object value = null;

            try
            {
                // Off the UI thread GetValue throws, so the read is passed to the Dispatcher and
                // waited on for up to DISPATCHER_TIMEOUT milliseconds.
                value = dependencyObject.GetValue(property);
            }
            catch (Exception)
            {
                ManualResetEvent done = new ManualResetEvent(false);

                dependencyObject.Dispatcher.BeginInvoke(() =>
                {
                    value = dependencyObject.GetValue(property);
                    done.Set();
                });

                // If the wait times out, value is still null and null is returned.
                done.WaitOne(DISPATCHER_TIMEOUT);
            }

            return value;
        }
        /// <summary>
        /// Call SetValue safely
        /// </summary>
        /// <param name="dependencyObject">The DependencyObject</param>
        /// <param name="property">The DependencyProperty</param>
        /// <param name="value">The value to set</param>
        public static void SetValueSafe(this DependencyObject dependencyObject, DependencyProperty property, object value)
        {
            try
            {
                // The fallback below runs only if the direct call throws.
                dependencyObject.SetValue(property, value);
            }
            catch (Exception)
            {
                ManualResetEvent done = new ManualResetEvent(false);

                dependencyObject.Dispatcher.BeginInvoke(() =>
                {
                    dependencyObject.SetValue(property, value);
                    done.Set();
                });

                // Returns after at most DISPATCHER_TIMEOUT milliseconds, whether or not the value
                // has been set by then.
                done.WaitOne(DISPATCHER_TIMEOUT);
            }
        }
    }
}
