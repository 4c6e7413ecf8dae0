using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Trace Voice On Demand")]
[assembly: AssemblyDescription("Records dictation, indexes it to a patient and sends it to the Trace Voice service.")]
[assembly: AssemblyProduct("Trace Voice On Demand")]
[assembly: AssemblyCopyright("Copyright ©")]
[assembly: ComVisible(false)]

// Program reads this to name the single-instance mutex.
[assembly: Guid("5c0b7a2e-8d31-4f6a-9b7e-2f4c1d6e8a93")]

[assembly: InternalsVisibleTo("TraceVoice.Tests")]

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
