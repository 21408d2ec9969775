using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Pritatro.NexTestEquipment.QualcommQIA
{
    /// <summary>
    /// Type.GetTypeFromProgID where the runtime has a COM registry. Mono has none (it throws
    /// NotImplementedException): there the ProgId "Library.Class" names the class of Library.dll in
    /// the program's folder that carries [ProgId("Library.Class")], else null, as for a ProgId that
    /// is not registered.
    /// </summary>
    public static class ProgIdType
    {
        public static Type Get(string progId)
        {
            try
            {
                return Type.GetTypeFromProgID(progId);
            }
            catch (NotImplementedException)
            {
            }
            string library = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, progId.Split('.')[0] + ".dll");
            if (!File.Exists(library))
            {
                return null;
            }
            // Loading the library starts its server, as COM would before handing out the class.
            Assembly assembly = Assembly.LoadFrom(library);
            System.Runtime.CompilerServices.RuntimeHelpers.RunModuleConstructor(assembly.ManifestModule.ModuleHandle);
            return assembly.GetTypes().FirstOrDefault(t =>
                t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(a => a.Value == progId));
        }
    }
}
