using System;

namespace Trace.Integration.Import.ImportProfiles
{
    public enum ImportProfileTypes
    {
        Document = 1,
        Audio = 2
    }

    /// <summary>
    /// A stored import profile: the share watched, the metadata files picked up there, and the
    /// transaction and post-processing the imported files get.
    /// </summary>
    public class ImportProfile
    {
        public Guid ProfileID { get; set; }
        public string ProfileName { get; set; }
        public string ProfileDescription { get; set; }
        public string ShareDirectory { get; set; }
        public string MetadataFileFilter { get; set; }
        public string TransactionType { get; set; }
        public string TransactionSubType { get; set; }
        public string TraceApplicationCode { get; set; }
        public string TransactionInitialStatus { get; set; }
        public ImportProfileTypes ProfileType { get; set; }
        /// <summary>
        /// Number of the post-processor the profile's files run through.
        /// </summary>
        public int PostProcessor { get; set; }
        public bool IsActive { get; set; }
        public bool IsDocumentIndexingEnabled { get; set; }
    }
}
