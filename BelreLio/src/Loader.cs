using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Finds the program's parts: the assemblies in the program folder that are ZendaZa or build
    /// on it. An interface is loaded by creating a class of those assemblies that implements it.
    /// </summary>
    public class Loader : ILoader
    {
        private string TAG { get { return GetType().FullName; } }
        private readonly SortedList<string, Assembly> parts = new SortedList<string, Assembly>(StringComparer.OrdinalIgnoreCase);

        public Loader(string folder)
        {
            var files = Directory.GetFiles(folder, "*.dll").Concat(Directory.GetFiles(folder, "*.exe"));
            foreach (string file in files)
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(file);
                    var assembly = Assembly.Load(name);
                    if (name.Name == "ZendaZa" || assembly.GetReferencedAssemblies().Any(a => a.Name == "ZendaZa"))
                    {
                        parts[name.Name] = assembly;
                    }
                }
                catch (Exception)
                {
                    // Not a .NET assembly, or one that cannot load here: not a part.
                }
            }
        }

        /// <summary>
        /// The names of the part assemblies found.
        /// </summary>
        public IList<string> Parts { get { return parts.Keys; } }

        /// <summary>
        /// Hands the loader to every ZendaZa.ZendaZa class of the parts (the Moto facades).
        /// </summary>
        public void SetStatics()
        {
            foreach (var assembly in parts.Values)
            {
                foreach (var type in Implementations(assembly, typeof(ZendaZa.ZendaZa)))
                {
                    ((ZendaZa.ZendaZa)Activator.CreateInstance(type, true)).SetStatic(this);
                }
            }
        }

        public InterfaceType LoadInterface<InterfaceType>()
        {
            foreach (var assembly in parts.Values)
            {
                var found = Create<InterfaceType>(assembly);
                if (found != null)
                    return (InterfaceType)found;
            }
            throw new TypeLoadException("No part implements " + typeof(InterfaceType).FullName);
        }

        public InterfaceType LoadInterface<InterfaceType>(string assemblyName)
        {
            Assembly assembly;
            if (!parts.TryGetValue(assemblyName, out assembly))
                throw new FileNotFoundException("No part assembly named " + assemblyName);
            var found = Create<InterfaceType>(assembly);
            if (found == null)
                throw new TypeLoadException(assemblyName + " does not implement " + typeof(InterfaceType).FullName);
            return (InterfaceType)found;
        }

        /// <summary>
        /// One implementation from each named assembly; a name with no part assembly, or a part
        /// with no implementation, is skipped.
        /// </summary>
        public List<InterfaceType> LoadInterfaces<InterfaceType>(List<string> assemblyNames)
        {
            var interfaces = new List<InterfaceType>();
            foreach (string name in assemblyNames)
            {
                Assembly assembly;
                var found = parts.TryGetValue(name, out assembly) ? Create<InterfaceType>(assembly) : null;
                if (found == null)
                {
                    Moto.Log.Debug(TAG, "No " + typeof(InterfaceType).Name + " in assembly " + name);
                    continue;
                }
                interfaces.Add((InterfaceType)found);
            }
            return interfaces;
        }

        public object UnWrap(object wrapper)
        {
            var wrapped = wrapper as IWrapper;
            return wrapped != null ? wrapped.UnWrap() : wrapper;
        }

        public void Dispose()
        {
            parts.Clear();
        }

        /// <summary>
        /// A new instance of the assembly's class implementing the interface; of several, the one
        /// named like the interface without its "I" (CitUser for ICitUser) comes first.
        /// </summary>
        private static object Create<InterfaceType>(Assembly assembly)
        {
            var types = Implementations(assembly, typeof(InterfaceType))
                .Where(t => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                .OrderBy(t => t.Name == typeof(InterfaceType).Name.Substring(1) ? 0 : 1)
                .ToList();
            return types.Count > 0 ? Activator.CreateInstance(types[0], true) : null;
        }

        private static IEnumerable<Type> Implementations(Assembly assembly, Type contract)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && contract.IsAssignableFrom(t));
        }
    }
}
