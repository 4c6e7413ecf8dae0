using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Trace.Common.Tests")]
