using System;
using System.Collections.Generic;
using System.Linq;

namespace ZendaZa {
    /// <summary>
    /// This interface provides access to a simple caching mechanism for configuration settings.
    /// </summary>
    public interface ICache {

        /// <summary>
        /// The whole backing table is exposed and can be replaced, bypassing Store and Remove.
        /// </summary>
        SortedList<string, object> Table { get; set; }

        /// <summary>
        /// Determines if caching is case-sensitive
        /// </summary>
        bool IsCaseSensitive { get; }

        /// <summary>
        /// Checks the cached setting table to determine if 
        /// the specified setting exists.
        /// </summary>
        /// <param name="name">The name of the setting.</param>
        /// <returns>true if the specified setting could be
        /// found in the cached table; otherwise, false.</returns>
        bool Contains(string name);

        /// <summary>
        /// Stores the cached value.
        /// </summary>
        /// <typeparam name="ValueType">The type of the setting.</typeparam>
        /// <param name="name">The name of the setting.</param>
        /// <param name="value">The setting value.</param>
        void Store<ValueType>(string name, ValueType value);

        /// <summary>
        /// Retrieves a cached value.
        /// </summary>
        /// <typeparam name="ValueType">The type of the setting.</typeparam>
        /// <param name="name">The name of the setting.</param>
        /// <returns>The cached value, or null if the value
        /// could not be found.</returns>
        ValueType Read<ValueType>(string name);

        /// <summary>
        /// Retrieves a cached value or returns
        /// the specified default value.
        /// </summary>
        /// <typeparam name="ValueType">The type of the setting.</typeparam>
        /// <param name="name">The name of the setting.</param>
        /// <param name="defaultValue">The default setting value.</param>
        /// <returns>The cached value if it could be
        /// found, otherwise the specified default value.</returns>
        ValueType Read<ValueType>(string name, ValueType defaultValue);

        /// <summary>
        /// Delegate-based reads take a producer function in place of a setting name.
        /// </summary>
        ReturnType Read<ReturnType>(CacheFunction<ReturnType> func);
        ReturnType Read<ReturnType>(CacheFunctionArgs<ReturnType> func, object[] args);
        /// <summary>
        /// Non-generic overloads for string, bool and int. C# picks these over the generic forms
        /// when the delegate type matches exactly.
        /// </summary>
        string Read(CacheFunctionArgs<string> func, object[] args);
        bool Read(CacheFunction<bool> func);
        int Read(CacheFunctionArgs<int> func, object[] args);
        string Read(CacheFunction<string> func);
        bool Read(CacheFunctionArgs<bool> func, object[] args);
        int Read(CacheFunction<int> func);

        /// <summary>
        /// Removes a setting from the cache.
        /// </summary>
        /// <param name="name">The name of the setting to be removed.</param>
        void Remove(string name);

        /// <summary>
        /// Clears all items from this cache.
        /// </summary>
        void Clear();

        /// <summary>
        /// Returns a separate ICache instance.
        /// </summary>
        ICache Clone();
    }
}
