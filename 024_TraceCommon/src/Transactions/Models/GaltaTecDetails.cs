/*
 * Serializable record of a capture: nullable capture date, page count, origin, entering user's
 * names, demographic user ID and an IsEmpty flag.
 */
using System;

namespace Trace.Common.Transactions.Models;

[Serializable()]
public class GaltaTecDetails
{ 
    public DateTime? CaptureDate { get; set; }
    public int PageCount { get; set; }
    public string CaptureOrigin { get; set; }
    public string EnteredByLastName { get; set; }
    public string EnteredByFirstName { get; set; }
    public string DemographicUserID { get; set; }
    public bool IsEmpty { get; set; }
}
