/*
 * Serializable record of a saved assignment favorite: its ID, owning user and team, and target
 * user, group and name.
 */
using System;

namespace Trace.Common.Transactions.Models;

[Serializable()]
public class AssignmentFavoritesDetails
{
    public int AssignmentFavoriteID { get; set; }
    public string UserID { get; set; }
    public string TeamID { get; set; }
    public string AssignmentUserID { get; set; }
    public string AssignmentGroupID { get; set; }
    public string Name { get; set; }
}
