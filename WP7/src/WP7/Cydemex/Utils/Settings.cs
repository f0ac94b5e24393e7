using System;
using System.IO.IsolatedStorage;

namespace WP7.Cydemex.Utils {
  public class Settings {
    private static Settings _current;
    private IsolatedStorageSettings _appSettings;

    public static Settings Current {
      get {
        if (_current == null) _current = new Settings();
        return _current;
      }
      // Lets this assembly swap in another instance, such as a subclass.
      internal set { _current = value; }
    }

    protected Settings() {
      _appSettings = IsolatedStorageSettings.ApplicationSettings;
    }

    /// <summary>
    /// Gets an arbitrary value from AppSettings.
    /// </summary>
    /// <param name="key">AppSettings key to read</param>
    /// <returns>The value or null</returns>
    public object GetValue(string key) {
      if (String.IsNullOrEmpty(key)) return null;
      if (!_appSettings.Contains(key)) return null;
      return _appSettings[key];
    }

    /// <summary>
    /// Gets an arbitrary value from AppSettings, initializing the key if it does
    /// not exist.
    /// </summary>
    /// <typeparam name="T">The type of value to get</typeparam>
    /// <param name="key">The key to use in AppSettings</param>
    /// <param name="defaultValue">The initial value to use if the key does not exist</param>
    /// <returns>The value or the default value</returns>
    public T GetValue<T>(string key, T defaultValue) {
      T value = defaultValue;
      if (!String.IsNullOrEmpty(key)) {
        // If the stored value is of another type, the cast throws; that is swallowed and the
        // default is returned, leaving the stored value as it is.
        try {
          object storedValue = GetValue(key);
          if (storedValue != null) {
            value = (T) storedValue;
          } else {
            // A key holding null reads the same as a missing key, so it is replaced with the
            // default here.
            SetValue(key, value);
          }
        }
        catch (Exception) { }
      }
      return value;
    }

    /// <summary>
    /// Sets the value of a key in AppSettings. If the key does not exist,
    /// it will add it.
    /// </summary>
    /// <param name="key">The key to set in AppSettings</param>
    /// <param name="value">The value to assign</param>
    public void SetValue(string key, object value) {
      if (!String.IsNullOrEmpty(key)) {
        try {
          if (!_appSettings.Contains(key)) {
            _appSettings.Add(key, value);
          } else {
            _appSettings[key] = value;
          }
          // Each write is saved at once; failures are swallowed, so callers cannot tell whether
          // the value was stored.
          _appSettings.Save();
        }
        catch (Exception) { }
      }
    }

    public bool Contains(string key) {
      if (String.IsNullOrEmpty(key)) return false;
      return _appSettings.Contains(key);
    }
    public void ClearEverything() {
      _appSettings.Clear();
      _appSettings.Save();
    }
  }
}
