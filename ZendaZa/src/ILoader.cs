/*
 * Declares a disposable loader that returns typed interfaces from a default or named assembly or
 * from a list of assemblies, and can unwrap a wrapper object.
 */
using System.Collections.Generic;

namespace ZendaZa
{
    public interface ILoader: System.IDisposable
    {
        InterfaceType LoadInterface<InterfaceType>();
        InterfaceType LoadInterface<InterfaceType>(string assemblyName);
        List<InterfaceType> LoadInterfaces<InterfaceType>(List<string> assemblyNames);
        object UnWrap(object wrapper);
    }
}
