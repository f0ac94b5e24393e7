// Stand-in of the phone's application settings: a dictionary saved to a file in the application's isolated storage.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The values live in the file "__ApplicationSettings" of the user's store for the application
    /// (under $XDG_DATA_HOME, else ~/.local/share): its first line lists the values' types, the rest
    /// is the dictionary as DataContract XML.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";

        private static IsolatedStorageSettings _applicationSettings;

        private Dictionary<string, object> _values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                {
                    return;
                }

                using (StreamReader reader = new StreamReader(store.OpenFile(FileName, FileMode.Open, FileAccess.Read)))
                {
                    IEnumerable<Type> knownTypes = reader.ReadLine().Split('|').Where(n => n.Length > 0).Select(n => Type.GetType(n, true));
                    DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>), knownTypes);
                    _values = (Dictionary<string, object>)serializer.ReadObject(new MemoryStream(Text.Encoding.UTF8.GetBytes(reader.ReadToEnd())));
                }
            }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return _applicationSettings ?? (_applicationSettings = new IsolatedStorageSettings()); }
        }

        /// <summary>
        /// The host's restart: the next ApplicationSettings reads the file afresh.
        /// </summary>
        public static void Unload()
        {
            // Unsaved changes are lost here because only Save writes the file. On the phone the
            // settings are also saved when the application closes.
            _applicationSettings = null;
        }

        public int Count
        {
            get { return _values.Count; }
        }

        public ICollection<string> Keys
        {
            get { return _values.Keys; }
        }

        public object this[string key]
        {
            get { return _values[key]; }
            set { _values[key] = value; }
        }

        public void Add(string key, object value)
        {
            _values.Add(key, value);
        }

        public bool Contains(string key)
        {
            return _values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return _values.Remove(key);
        }

        public void Clear()
        {
            _values.Clear();
        }

        /// <summary>
        /// A stored value of another type gives false here. The phone's settings cast it and throw
        /// InvalidCastException instead.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            object found;

            if (_values.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }

            value = default(T);
            return false;
        }

        public void Save()
        {
            Type[] knownTypes = _values.Values.Where(v => v != null).Select(v => v.GetType()).Distinct().ToArray();
            DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>), knownTypes);

            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamWriter writer = new StreamWriter(store.OpenFile(FileName, FileMode.Create, FileAccess.Write)))
            {
                writer.WriteLine(string.Join("|", knownTypes.Select(t => t.AssemblyQualifiedName)));
                MemoryStream xml = new MemoryStream();
                serializer.WriteObject(xml, _values);
                writer.Write(Text.Encoding.UTF8.GetString(xml.ToArray()));
            }
        }
    }
}
