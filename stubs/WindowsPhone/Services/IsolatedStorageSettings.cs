// Stand-in for the phone's IsolatedStorageSettings: the app's key-value settings, kept in a file
// of the app's isolated store with each value's type, so a value reads back as the type it was
// stored as. Loaded at first use; written by Save() and, as the phone does, when the app ends.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";
        static readonly JsonSerializerSettings Typed = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
        static IsolatedStorageSettings application;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        IsolatedStorageSettings()
        {
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (Typed)
                {
                    if (application == null)
                    {
                        application = new IsolatedStorageSettings();
                        application.Load();
                        // The settings are written when the process exits, standing in for the
                        // phone's save as the application closes. A process that ends without
                        // running ProcessExit handlers keeps only what an earlier Save wrote.
                        AppDomain.CurrentDomain.ProcessExit += (sender, e) => application.Save();
                    }
                    return application;
                }
            }
        }

        public object this[string key]
        {
            get
            {
                lock (values) return values[key];
            }
            set
            {
                lock (values) values[key] = value;
            }
        }

        public bool Contains(string key)
        {
            lock (values) return values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            lock (values) values.Add(key, value);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            lock (values)
            {
                if (!values.TryGetValue(key, out stored))
                {
                    value = default(T);
                    return false;
                }
            }
            value = (T)stored;
            return true;
        }

        public void Save()
        {
            Dictionary<string, string[]> saved = new Dictionary<string, string[]>();
            lock (values)
            {
                foreach (KeyValuePair<string, object> pair in values)
                    saved[pair.Key] = pair.Value == null ? null : new[] { pair.Value.GetType().AssemblyQualifiedName, JsonConvert.SerializeObject(pair.Value, Typed) };
            }
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamWriter writer = new StreamWriter(store.CreateFile(FileName)))
                writer.Write(JsonConvert.SerializeObject(saved));
        }

        void Load()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return;
                using (StreamReader reader = new StreamReader(store.OpenFile(FileName, FileMode.Open, FileAccess.Read)))
                {
                    foreach (KeyValuePair<string, string[]> pair in JsonConvert.DeserializeObject<Dictionary<string, string[]>>(reader.ReadToEnd()))
                        values[pair.Key] = pair.Value == null ? null : JsonConvert.DeserializeObject(pair.Value[1], Type.GetType(pair.Value[0]), Typed);
                }
            }
        }
    }
}
