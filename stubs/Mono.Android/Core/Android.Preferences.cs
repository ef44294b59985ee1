// Stands in for Mono.Android's Android.Preferences.PreferenceManager (an in-memory store per process).
using System.Collections.Generic;
using Android.Content;

namespace Android.Preferences
{
    public class PreferenceManager : Java.Lang.Object
    {
        private static SharedPreferences store = new SharedPreferences();

        /// <summary>
        /// The context is ignored: one in-memory store serves the whole process and nothing is
        /// written to disk, where Android keeps a file for each package.
        /// </summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return store;
        }

        // Every start of the app begins with an empty store.
        internal static void Reset()
        {
            store = new SharedPreferences();
        }

        private sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public ISharedPreferencesEditor Edit()
            {
                return new Editor(this);
            }

            public bool GetBoolean(string key, bool defValue)
            {
                return Get(key, defValue);
            }

            public int GetInt(string key, int defValue)
            {
                return Get(key, defValue);
            }

            public long GetLong(string key, long defValue)
            {
                return Get(key, defValue);
            }

            public string GetString(string key, string defValue)
            {
                return Get(key, defValue);
            }

            private T Get<T>(string key, T defValue)
            {
                lock (values)
                {
                    // A value stored with another type gives defValue here, where Android throws
                    // ClassCastException.
                    return values.TryGetValue(key, out var value) && value is T typed ? typed : defValue;
                }
            }

            private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
            {
                private readonly SharedPreferences owner;
                private readonly Dictionary<string, object> pending = new Dictionary<string, object>();

                internal Editor(SharedPreferences owner)
                {
                    this.owner = owner;
                }

                public void Apply()
                {
                    lock (pending)
                    {
                        lock (owner.values)
                        {
                            foreach (var pair in pending)
                                owner.values[pair.Key] = pair.Value;
                        }
                        pending.Clear();
                    }
                }

                private ISharedPreferencesEditor Put(string key, object value)
                {
                    lock (pending)
                        pending[key] = value;
                    return this;
                }

                public ISharedPreferencesEditor PutBoolean(string key, bool value)
                {
                    return Put(key, value);
                }

                public ISharedPreferencesEditor PutInt(string key, int value)
                {
                    return Put(key, value);
                }

                public ISharedPreferencesEditor PutLong(string key, long value)
                {
                    return Put(key, value);
                }

                public ISharedPreferencesEditor PutString(string key, string value)
                {
                    return Put(key, value);
                }
            }
        }
    }
}
