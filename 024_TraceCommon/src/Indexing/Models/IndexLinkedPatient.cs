/*
 * Names the existing visit to link a new indexed patient to.
 */
namespace Trace.Common.Indexing.Models
{
    public class IndexLinkedPatient
    {
        public bool IsHl7 { get; set; }
        public int VisitId { get; set; }
    }
}
