/*
 * A post processor whose DoPostProcessing does nothing, leaving the import as it stands.
 */
namespace Trace.Integration.Import.ImportPostProcessorDerivations
{
    using Trace.Integration.Import.BaseClasses;

    public class ImportPostProcessorDefault : ImportPostProcessor
    {
        internal override void DoPostProcessing()
        {
        }

    }
}
