/*
 * Input to StartSignatureProcess; FieldData is sent as mappedData only when it has entries.
 */
using System.Collections.Generic;

namespace Trace.Common.Vendors.Docubee.Models
{
    public class StartSignatureProcessRequest
    {
        public string DocumentId { get; set; }
        public Dictionary<string, string> FieldData { get; set; }
    }
}
