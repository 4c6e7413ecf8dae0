/*
 * Holds one row of the fax list: the physician id, full name and fax number.
 */
namespace Trace.Common.Physician.Models
{
    public class FaxNameItem
    {
        public int PhysicianId { get; set; }

        public string FullName { get; set; }

        public string Fax { get; set; }
    }
}
