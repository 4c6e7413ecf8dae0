/*
 * Serializable record of a form: name, description, page count, nullable creation date, entering
 * user's names, a demographic user ID and an IsEmpty flag.
 */
using System;

namespace Trace.Common.Transactions.Models;

[Serializable()]
public class FormsDetails
{
    public DateTime? CreateDate { get; set; }
    public int PageCount { get; set; }
    public string EnteredByFirstName { get; set; }
    public string EnteredByLastName { get; set; }
    public string DemographicUserID { get; set; }
    public string FormName { get; set; }
    public string Description { get; set; }
    public bool IsEmpty { get; set; }
}
