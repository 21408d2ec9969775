using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZendaZa {
    /// <summary>
    /// Shared text formatter behind the ToString overrides. Those overrides also feed Equals and
    /// GetHashCode, so a change to the format changes equality throughout.
    /// </summary>
    class Global {
        #region Debugging and Error Reporting
        #region ToString
        /// <summary>
        /// Builds a string for debug purposes based on the contents/fields passed.
        /// </summary>
        /// <param name="name">Object name or type of object</param>
        /// <param name="fields">List of key value pairs containing the field name and field value</param>
        /// <returns>The completed status string</returns>
        internal static string ToString(string name, IEnumerable<KeyValuePair<string, object>> fields) {
            // Output is the name line, then one line per field with four spaces of indent, as "
            // Key: value". Every line ends with a newline.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(name);
            foreach (KeyValuePair<string, object> kv in fields) {
                sb.Append("    ");
                sb.Append(kv.Key);
                sb.Append(": ");
                if (kv.Value != null) {
                    sb.AppendLine(kv.Value.ToString());
                } else {
                    // Null values print as [NULL] instead of throwing.
                    sb.AppendLine("[NULL]");
                }
            }
            return sb.ToString();
        }
        #endregion ToString

        #endregion Debugging and Error Reporting
    }
}
