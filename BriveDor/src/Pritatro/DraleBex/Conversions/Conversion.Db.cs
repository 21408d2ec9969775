using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Pritatro.DraleBex.Conversions
{
    /// <summary>
    /// The conversions the test parameter, spec and recipe databases call.
    /// </summary>
    public static partial class Conversion
    {
        public static byte[] GetBytes(long value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Writes an embedded resource of the assembly to a file (replacing it).
        /// </summary>
        public static void ExportResourceToFile(Assembly assembly, string resourceName, string filePath)
        {
            using (Stream resource = assembly.GetManifestResourceStream(resourceName))
            {
                if (resource == null)
                {
                    throw new FileNotFoundException(string.Format("Resource '{0}' is not in assembly '{1}'.", resourceName, assembly.GetName().Name));
                }
                using (FileStream file = File.Create(filePath))
                {
                    resource.CopyTo(file);
                }
            }
        }

        /// <summary>
        /// A dotted version as a number: its first integerParts parts are the integer digits and the next fractionParts
        /// parts (-1 for all the rest) the fraction digits, e.g. ("2612131540", 1, -1) gives 2612131540 and
        /// ("1.2.3", 1, -1) gives 1.23. An empty or non-numeric version gives 0.
        /// </summary>
        public static double VersionStringToDouble(string version, int integerParts, int fractionParts)
        {
            string[] parts = (version ?? string.Empty).Trim().Split('.');
            int fractionEnd = fractionParts < 0 ? parts.Length : Math.Min(parts.Length, integerParts + fractionParts);
            string integerDigits = string.Join(string.Empty, parts, 0, Math.Min(integerParts, parts.Length));
            string fractionDigits = integerParts < fractionEnd ? string.Join(string.Empty, parts, integerParts, fractionEnd - integerParts) : string.Empty;
            double value;
            if (!double.TryParse(integerDigits + (fractionDigits.Length > 0 ? "." + fractionDigits : string.Empty),
                NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value))
            {
                value = 0;
            }
            return value;
        }
    }
}
