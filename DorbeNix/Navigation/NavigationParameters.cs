using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace DorbeNix.Navigation
{
    /// <summary>
    /// Tracks state information between the source and target of a navigation request.  This object allows the
    /// navigation operation to add state information that will be available to the target of the navigation request.
    /// </summary>
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// Internal storage for the parameter collection
        /// </summary>
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationParameters"/> class.
        /// </summary>
        public NavigationParameters()
        {
        }

        /// <summary>
        /// Gets an IEnumerable of all the entries keys
        /// </summary>
        /// <value>
        /// The keys.
        /// </value>
        public IEnumerable<string> Keys => _entries.Select(x => x.Key);

        /// <summary>
        /// Gets the total number of entries stored
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public int Count => _entries.Count;


        /// <summary>
        /// Gets the object with the specified key.
        /// </summary>
        /// <returns>The value for the found key or null.</returns>
        /// <param name="key">Key of the item to retrieve.</param>
        public object this[string key]
        {
            // Keys are matched ordinally and the first match wins. A missing key and a key stored
            // with null both give null, so use ContainsKey to tell them apart.
            get
            {
                for (var i = 0; i < _entries.Count; i++)
                {
                    var entry = _entries[i];
                    if (string.Compare(entry.Key, key, StringComparison.Ordinal) != 0)
                        continue;

                    return entry.Value;
                }

                return null;
            }
        }

        /// <summary>
        /// Adds a new entry to the stored paramenters
        /// </summary>
        /// <param name="key">The key name.</param>
        /// <param name="value">The object value to store.</param>
        public void Add(string key, object value)
        {
            // Add is the only way in and it replaces an existing key, so each key appears at most
            // once. The old entry is removed and the new one appended, so a replaced key moves to
            // the end of the order and of ToString.
            if (GetValues<object>(key).Any())
            {
                _entries.Remove(_entries.First(entry => entry.Key.Equals(key)));
            }
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="key">The key of the value to retrieve.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T GetValue<T>(string key)
        {
            // Conversion order: null gives default, an exact or assignable type is cast, and
            // anything else goes through Convert.ChangeType with the current culture. That call
            // throws when no conversion exists. Example: a stored string "42" read as int gives
            // 42, and a missing key read as int gives 0.
            for (var i = 0; i < _entries.Count; i++)
            {
                var entry = _entries[i];
                if (string.Compare(entry.Key, key, StringComparison.Ordinal) != 0)
                    continue;

                if (entry.Value == null)
                    return default;

                if (entry.Value.GetType() == typeof(T))
                    return (T)entry.Value;

                if (typeof(T).GetTypeInfo().IsAssignableFrom(entry.Value.GetType().GetTypeInfo()))
                    return (T)entry.Value;

                return (T)Convert.ChangeType(entry.Value, typeof(T));
            }

            return default;
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <returns>The matching values.</returns>
        /// <param name="key">The key to return matches for.</param>
        /// <typeparam name="T">The values type .</typeparam>
        public IEnumerable<T> GetValues<T>(string key)
        {
            List<T> items = new List<T>();

            for (var i = 0; i < _entries.Count; i++)
            {
                var entry = _entries[i];
                if (string.Compare(entry.Key, key, StringComparison.Ordinal) != 0)
                    continue;

                // A stored null yields default(T) in the list rather than being skipped.
                if (entry.Value == null)
                    items.Add(default);
                else if (entry.Value.GetType() == typeof(T))
                    items.Add((T)entry.Value);
                else if (typeof(T).GetTypeInfo().IsAssignableFrom(entry.Value.GetType().GetTypeInfo()))
                    items.Add((T)entry.Value);
                else
                    items.Add((T)Convert.ChangeType(entry.Value, typeof(T)));

            }

            return items.AsEnumerable();
        }

        /// <summary>
        /// Check if the name exists in the Entries.
        /// </summary>
        /// <param name="key">The key to check for.</param>
        public bool ContainsKey(string key)
        {
            for (var i = 0; i < _entries.Count; i++)
            {
                if (string.Compare(_entries[i].Key, key, StringComparison.Ordinal) != 0)
                    continue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Tries to get the value.
        /// </summary>
        /// <returns><c>true</c>, if get value was tryed, <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public bool TryGetValue<T>(string key, out T value)
        {
            for (var i = 0; i < _entries.Count; i++)
            {
                var entry = _entries[i];
                if (string.Compare(entry.Key, key, StringComparison.Ordinal) != 0)
                    continue;

                // Returns true whenever the key exists, even when the stored value is null.
                // Conversion failures still throw rather than returning false.
                if (entry.Value == null)
                    value = default;
                else if (entry.Value.GetType() == typeof(T))
                    value = (T)entry.Value;
                else if (typeof(T).GetTypeInfo().IsAssignableFrom(entry.Value.GetType().GetTypeInfo()))
                    value = (T)entry.Value;
                else
                    value = (T)Convert.ChangeType(entry.Value, typeof(T));

                return true;
            }

            value = default;
            return false;
        }

        /// <summary>
        /// Converts to query string, the current parameters
        /// </summary>
        /// <returns>A query formatted string with all the current parameters</returns>
        public override string ToString()
        {
            // Example: entries ("id", "a b") and ("n", null) give "?id=a%20b&n=". No entries give
            // an empty string without "?".
            var ret = new StringBuilder();
            if (_entries.Count > 0)
            {
                ret.Append('?');
                var notfirst = false;

                for (var i = 0; i < _entries.Count; i++)
                {
                    var entry = _entries[i];
                    if (notfirst)
                    {
                        ret.Append('&');
                    }
                    else
                    {
                        notfirst = true;
                    }

                    ret.Append(Uri.EscapeDataString(entry.Key));
                    ret.Append('=');
                    ret.Append(Uri.EscapeDataString(entry.Value?.ToString() ?? string.Empty));
                }
            }
            return ret.ToString();
        }

        /// <summary>
        /// Gets an enumerator for the parameters
        /// </summary>
        /// <returns>The enumerator.</returns>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
