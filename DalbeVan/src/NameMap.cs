/*
 * Maps each key to a list of alias strings, filled from text lines of the form key: alias, alias.
 * Lines come from a file or an embedded resource via Load, or from the constructor's arguments,
 * and each one goes through Add(string), which parses, checks and stores it through the indexer's
 * setter. Reading an unknown key returns a list holding only the key, so callers always get at
 * least one name to try. Every way of adding rejects a key that is already present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DalbeVan.Properties;

namespace DalbeVan
{
    public class NameMap : IDictionary<string, List<string>> 
    {
        public NameMap(params string[] aliasItems)
        {
            _map = new Dictionary<string, List<string>>();
            foreach (string s in aliasItems)
                Add(s);
        }

        /// <summary>
        /// Backing store that every IDictionary member forwards to.
        /// </summary>
        private Dictionary<string, List<string>> _map;

        public void Load(string fileName)
        {
            TextReader tr = null;
            try
            {
                // Clearing first means each Load replaces the map rather than merging with earlier
                // entries.
                Clear();
                if (File.Exists(fileName))
                {
                    tr = new StreamReader(fileName);
                }
                else
                {
                    // When the file is absent, the NameMap text embedded in the assembly's
                    // resources is read instead.
                    tr = new StringReader(Resources.NameMap);
                }

                string line = tr.ReadLine();
                while (line != null)
                {
                    Add(line);
                    line = tr.ReadLine();
                }
            }
            finally
            {
                // The reader is closed even when Add throws on a bad line; entries added before
                // that line stay in the map.
                if (tr != null)
                    tr.Close();
            }
        }

        public List<string> this[string key]
        {
            get
            {
                List<string> value;
                // A hit returns the stored list itself, so changing it changes the map; a miss
                // builds a new one-element list on each call, and that list is not stored.
                if (_map.TryGetValue(key, out value))
                    return value;
                else
                    return new List<string>() { key };
            }
            set
            {
                // Assignment never overwrites: a repeated key throws, so a key listed twice in a
                // name map file also makes Load fail.
                if (_map.ContainsKey(key))
                    throw new ArgumentException("Key (" + key + " already exists in the NameMap");
                _map[key] = value;
            }
        }

        /// <summary>
        /// Blank lines and lines starting with # are skipped. "TX: Tx, TxPower" stores key TX with
        /// aliases Tx and TxPower; a line without exactly one colon, an empty key, or an empty
        /// alias as in "TX: a,,b" throws ArgumentException.
        /// </summary>
        public void Add(string aliasItem)
        {
            string item = aliasItem.Trim();
            if (item == "" || item[0] == '#') return;
            string[] aliasSplit = aliasItem.Split(':');
            if (aliasSplit.Length != 2) throw new ArgumentException("AliasItem should be <key>: <alias>, <alias>, ...");
            string key = aliasSplit[0].Trim();
            string[] aliases = aliasSplit[1].Split(',');
            if (aliases.Length == 0) throw new ArgumentException("AliasItem should be <key>: <alias>, <alias>, ...");
            if (key == "") throw new ArgumentException("Key must not be empty");
            this[key] = new List<string>();
            foreach (string alias in aliases)
            {
                string trimmedAlias = alias.Trim();
                if (trimmedAlias == "") throw new ArgumentException("Alias must not be empty");
                // The getter hands back the list just stored, so each alias goes into the map's
                // own list.
                this[key].Add(trimmedAlias);
            }
        }

        #region Implement IDictionary<..>

        public ICollection<string> Keys
        {
            get { return _map.Keys; }
        }

        public ICollection<List<string>> Values
        {
            get { return _map.Values; }
        }

        public int Count
        {
            get { return _map.Count; }
        }

        public bool IsReadOnly
        {
            // Reports the inner dictionary's read-only flag through its interface.
            get { return ((IDictionary<string, List<string>>)_map).IsReadOnly; }
        }

        public bool ContainsKey(string key)
        {
            return _map.ContainsKey(key);
        }

        public void Add(string key, List<string> value)
        {
            if (_map.ContainsKey(key))
                throw new ArgumentException("Key (" + key + " already exists in the NameMap");
            _map.Add(key, value);
        }

        public bool Remove(string key)
        {
            return _map.Remove(key);
        }

        public bool TryGetValue(string key, out List<string> value)
        {
            return _map.TryGetValue(key, out value);
        }

        public void Add(KeyValuePair<string, List<string>> item)
        {
            if (_map.ContainsKey(item.Key))
                throw new ArgumentException("Key (" + item.Key + " already exists in the NameMap");
            _map.Add(item.Key, item.Value);
        }

        public void Clear()
        {
            _map.Clear();
        }

        public bool Contains(KeyValuePair<string, List<string>> item)
        {
            return ((IDictionary<string, List<string>>)_map).Contains(item);
        }

        public void CopyTo(KeyValuePair<string, List<string>>[] array, int arrayIndex)
        {
            ((IDictionary<string, List<string>>)_map).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, List<string>> item)
        {
            return ((IDictionary<string, List<string>>)_map).Remove(item);
        }

        public IEnumerator<KeyValuePair<string, List<string>>> GetEnumerator()
        {
            return _map.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _map.GetEnumerator();
        }

        #endregion
    }

}
