using Java.Lang;
using System.Reflection;

// Information about this assembly is defined by the following attributes.

[assembly: AssemblyTitle("Pegasus.Griffin.Droid")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("CALLETIA")]
[assembly: AssemblyProduct("Griffin")]
[assembly: AssemblyCopyright("Copyright © CALLETIA 2023")]
[assembly: AssemblyTrademark("")]

[assembly: AssemblyVersion("0.1.2.0")]
