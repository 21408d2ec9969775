using System;
using System.Runtime.Serialization;

namespace BriveDor
{
    /// <summary>
    /// Restricts the binary deserialization of parameters and test specs files to the types they hold: the types of
    /// this assembly, enums, primitives and strings, arrays and the generic collections of them, and the test specs
    /// data table with what its binary form carries. Any other type is refused before it is created.
    /// </summary>
    internal sealed class ParametersSerializationBinder : SerializationBinder
    {
        private static readonly string[] AllowedTypes =
        {
            "System.Object",
            "System.Version",
            "System.UnitySerializationHolder",
            "System.Reflection.PropertyInfo",
            "System.Reflection.MemberInfoSerializationHolder",
            "System.Collections.ArrayList",
            "System.Collections.BitArray",
            "System.Collections.Hashtable",
            "System.Collections.Generic.List`1",
            "System.Collections.Generic.Dictionary`2",
            "System.Collections.Generic.KeyValuePair`2",
            "System.Collections.Generic.GenericEqualityComparer`1",
            "System.Data.DataTable",
            "System.Data.PropertyCollection"
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName), false);

            if (type == null)
            {
                throw new SerializationException(string.Format("Unable to load type {0} required for deserialization.", typeName));
            }

            if (!IsAllowed(type))
            {
                throw new SerializationException(string.Format("Type '{0}' from assembly '{1}' is not allowed.",
                    typeName, assemblyName));
            }

            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }

            if (type.IsGenericType)
            {
                return Array.IndexOf(AllowedTypes, type.GetGenericTypeDefinition().FullName) >= 0 &&
                    Array.TrueForAll(type.GetGenericArguments(), IsAllowed);
            }

            return type.Assembly == typeof(ParametersSerializationBinder).Assembly || type.IsEnum || type.IsPrimitive ||
                type == typeof(string) || Array.IndexOf(AllowedTypes, type.FullName) >= 0;
        }
    }
}
