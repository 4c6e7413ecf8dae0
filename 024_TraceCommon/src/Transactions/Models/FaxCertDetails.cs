/*
 * Serializable record of a fax transaction's certification data. It holds internal, raw,
 * translated and extended status text, remote and destination details, send and transaction dates,
 * page counts, the entering user's names, department and team, and an IsEmpty flag. Both dates are
 * nullable, so an unset date stays distinct from a real one.
 */
using System;
using LandaRen.Core;

namespace Trace.Common.Transactions.Models;

[Serializable()]
public class FaxCertDetails
{
    public string FaxInternalStatus { get; set; }
    public DateTime? TransactionDate { get; set; }
    public string RemoteId { get; set; }
    public string OutboundOriginatingNumber { get; set; }
    public string RemoteDescription { get; set; }
    /// <summary>
    /// Received and sent counts are separate ints, so each reads 0 when never set rather than null.
    /// </summary>
    public int PagesReceived { get; set; }
    public int PagesSent { get; set; }
    public string DestinationName { get; set; }
    public string DestinationFaxNumber { get; set; }
    public DateTime? DateSent { get; set; }
    public string Status { get; set; }
    public string TranslatedStatus { get; set; }
    /// <summary>
    /// The enum type comes from LandaRen.Core, so serialized values depend on that enum's
    /// members.
    /// </summary>
    public ApplicationEnum ApplicationType { get; set; }
    public string EnteredByUserId { get; set; }
    public string EnteredByLastName { get; set; }
    public string EnteredByFirstName { get; set; }
    public string DepartmentName { get; set; }
    public string TeamName { get; set; }
    public string ExtendedStatus { get; set; }
    public bool IsEmpty { get; set; }
}
