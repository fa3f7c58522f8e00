#undef TRACE
#undef DEBUG

using System;
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyVersion("3.8.0.6792")]
[assembly: AssemblyCompanyAttribute("Northwind Software")]
[assembly: AssemblyCopyrightAttribute("©Copyright Northwind Software 2011")]
[assembly: AssemblyAlgorithmIdAttribute(32772)]
[assembly: AssemblyFlagsAttribute(0)]
[assembly: CLSCompliantAttribute(true)]
[assembly: ComVisibleAttribute(false)]
