/*
 * Plain holder of a name, Mrn, email and phone; it has no behaviour of its own.
 */
namespace Trace.Common.Vendors.Docubee.Models
{
	public class TracePatientPhysicianMatchItem
	{
		public TracePatientPhysicianMatchItem()
		{
		}

		public string Name { get; set; }
		public string Mrn { get; set; }
		public string Email { get; set; }
		public string Phone { get; set; }
	}
}
