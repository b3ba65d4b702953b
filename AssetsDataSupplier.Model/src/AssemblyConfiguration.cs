using System.Reflection;
using System.Runtime.InteropServices;

[assembly: ComVisible(false)]

#if DEBUG
[assembly: AssemblyConfiguration("DEBUG")]
#else
[assembly: AssemblyConfiguration("RELEASE")]
#endif
