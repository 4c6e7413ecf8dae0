/*
 * Carries what PreProcessAndVerifyExport gathers into Export. PageRange and TransactionPatient are
 * set only in indexed mode; Paths and TransactionMediaItem are set only when Success is true.
 */
using Trace.Common.Media;
using Trace.Integration.Export.Transactions.DataAccess;

namespace Trace.Integration.Export.Models
{
    internal class PreProcessResults
    {
        internal bool Success { get; set; }
        internal  ExporterPaths Paths { get; set; }
        internal  string PageRange { get; set; }
        internal  TransferPatientInfoItem TransactionPatient { get; set; }
        internal  MediaItem TransactionMediaItem { get; set; }
    }

}
