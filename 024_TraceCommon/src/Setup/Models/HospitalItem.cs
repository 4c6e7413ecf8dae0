/*
 * Holds one hospital's master id, ID and name, as returned by GetHospitalItems.
 */
namespace Trace.Common.Setup.Models
{
    public class HospitalItem
    {
        public int HospitalMasterId { get; set; }

        public string HospitalID { get; set; }

        public string HospitalName { get; set; }
    }
}
