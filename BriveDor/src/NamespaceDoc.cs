/*
 * Declares an empty internal class in the BriveDor namespace, with no members.
 */
namespace BriveDor
{
    using System.Runtime.CompilerServices;

    internal class NamespaceDoc
    {
    }
}
