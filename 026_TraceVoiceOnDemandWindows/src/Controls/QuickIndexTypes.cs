/*
 * Names the two quick index kinds, numbered from one so zero matches neither.
 */
namespace Trace.VoiceOnDemand.Windows.Controls
{
    internal enum QuickIndexTypes
    {
        Mrn = 1,
        AccountNumber
    }
}
