using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Named values. A value read as another type than it was stored (a number loaded from a file
    /// as long, read as int) is converted. A function read is cached under the function's name
    /// (and its arguments) and computed only the first time.
    /// </summary>
    public class CacheService : ICache
    {
        public CacheService()
        {
            Table = new SortedList<string, object>();
        }

        public SortedList<string, object> Table { get; set; }

        public bool IsCaseSensitive { get { return true; } }

        public bool Contains(string name) { return Table.ContainsKey(name); }

        public void Store<ValueType>(string name, ValueType value) { lock (Table) Table[name] = value; }

        public ValueType Read<ValueType>(string name)
        {
            return Read(name, default(ValueType));
        }

        public ValueType Read<ValueType>(string name, ValueType defaultValue)
        {
            object value;
            lock (Table)
            {
                if (!Table.TryGetValue(name, out value))
                    return defaultValue;
            }
            if (value == null || value is ValueType)
                return (ValueType)value;
            Type type = Nullable.GetUnderlyingType(typeof(ValueType)) ?? typeof(ValueType);
            if (type.IsEnum)
                return (ValueType)Enum.Parse(type, value.ToString());
            return (ValueType)System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public ReturnType Read<ReturnType>(CacheFunction<ReturnType> func)
        {
            return Computed(KeyOf(func, null), () => func());
        }

        public ReturnType Read<ReturnType>(CacheFunctionArgs<ReturnType> func, object[] args)
        {
            return Computed(KeyOf(func, args), () => func(args));
        }

        public string Read(CacheFunctionArgs<string> func, object[] args) { return Read<string>(func, args); }
        public bool Read(CacheFunction<bool> func) { return Read<bool>(func); }
        public int Read(CacheFunctionArgs<int> func, object[] args) { return Read<int>(func, args); }
        public string Read(CacheFunction<string> func) { return Read<string>(func); }
        public bool Read(CacheFunctionArgs<bool> func, object[] args) { return Read<bool>(func, args); }
        public int Read(CacheFunction<int> func) { return Read<int>(func); }

        public void Remove(string name) { lock (Table) Table.Remove(name); }

        public void Clear() { lock (Table) Table.Clear(); }

        public ICache Clone()
        {
            lock (Table)
                return new CacheService { Table = new SortedList<string, object>(Table) };
        }

        private ReturnType Computed<ReturnType>(string key, Func<ReturnType> compute)
        {
            if (!Contains(key))
                Store(key, compute());
            return Read<ReturnType>(key);
        }

        private static string KeyOf(Delegate func, object[] args)
        {
            string key = func.Method.DeclaringType.FullName + "." + func.Method.Name;
            return args == null ? key : key + "(" + string.Join(",", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
        }
    }
}
