using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Information about the Package
//
[assembly: AssemblyTitle("Calc")]
[assembly: AssemblyDescription("Calculations")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Pritatro Mobility")]
[assembly: AssemblyProduct("NexTest")]
[assembly: AssemblyCopyright("Copyright © Pritatro Mobility 2013")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// This sets the default COM visibility of types in the assembly to invisible.
// If you need to expose a type to COM, use [ComVisible(true)] on that type.
[assembly: ComVisible(false)]
// The assembly version has following format :
//
// Major.Minor.Build.Revision
[assembly: AssemblyVersion("3.0.0.18116")]
[assembly: AssemblyFileVersion("3.0.1.0")]
