/*
 * Wraps assignment and assignment-favorite operations for one server. The constructor binds two
 * data-access objects to that server's AldavoDb, and each public method forwards to one of them.
 * Methods that take user or group ids turn blank values into null before the call. Creating an
 * assignment that names a user then raises an "IndividualAssignment" event through EventActions.
 * No state is kept beyond the server and the two data-access objects, so the methods can be called
 * in any order.
 */
namespace Trace.Common.Transactions
{
    #region Directive
    using System.Collections.Generic;
    using Trace.Common.Transactions.DataAccess;
    using Trace.Common.EventActions;
    using LandaRen.Core;
    using LandaRen.Core.Servers;
    #endregion

    public class Assignments
    {
        /// <summary>
        /// curServer must not be null, because its AldavoDb is read here; a null server throws
        /// NullReferenceException before either data-access object is built.
        /// </summary>
        public Assignments(Server curServer)
        {
            CurrentServer = curServer;
            AssignmentDataAccess = new AssignmentDataAccess(CurrentServer.AldavoDb);
            FavoritesDataAccess = new AssignmentFavoritesDataAccess(CurrentServer.AldavoDb);
        }
        protected AssignmentDataAccess AssignmentDataAccess { get; set; }
        protected Server CurrentServer { get; set; }
        protected AssignmentFavoritesDataAccess FavoritesDataAccess { get; set; }

        public void CreateAssignment(int trackingNumber, string userId, string groupId)
        {
            // Blank or whitespace ids become null, so "" and " " reach the data layer the same as
            // a missing id. Example: user "" with group "G1" creates a group-only assignment.
            userId = string.IsNullOrWhiteSpace(userId) ? null : userId;
            groupId = string.IsNullOrWhiteSpace(groupId) ? null : groupId;
            AssignmentDataAccess.CreateAssignment(trackingNumber, userId, groupId);
            // The event is raised only after the assignment write has returned, and only when a
            // user id survived the blank check; group-only assignments raise no event.
            if (userId != null)
            {
                // A new EventActions is built on each call from the same server this object holds.
                EventActions testTriggerEvent = new EventActions(CurrentServer);
                testTriggerEvent.TriggerEvent("IndividualAssignment", "!ALL", trackingNumber, userId, null);
            }
        }
        public void CreateFavorite(string userId, string teamId, string assignmentUserId, string assignmentGroupId)
        {
            FavoritesDataAccess.CreateAssignmentFavorite(userId, teamId, assignmentUserId, assignmentGroupId);
        }
        public void DeleteTrackingNumber(int trackingNumber)
        {
            AssignmentDataAccess.DeleteTrackingNumber(trackingNumber);
        }
        public IEnumerable<string> GetAssignedUsers(int trackingNumber)
        {
            return AssignmentDataAccess.GetAssignedUsers(trackingNumber);
        }
        public void DeleteAssignedUser(int trackingNumber, string userId)
        {
            // Same blank-to-null rule as CreateAssignment, so a whitespace user id reaches the
            // data layer as null.
            userId = string.IsNullOrWhiteSpace(userId) ? null : userId;
            AssignmentDataAccess.DeleteAssignedUser(trackingNumber, userId);
        }
        public void DeleteAssignedGroup(int trackingNumber, string groupId)
        {
            // Same blank-to-null rule for the group id before the delete.
            groupId = string.IsNullOrWhiteSpace(groupId) ? null : groupId;
            AssignmentDataAccess.DeleteAssignedGroup(trackingNumber, groupId);
        }
        public void DeleteFavorite(int assignmentFavoriteId)
        {
            FavoritesDataAccess.DeleteAssignmentFavorite(assignmentFavoriteId);
        }
        public List<Trace.Common.Transactions.Models.AssignmentFavoritesDetails> GetAssignmentFavorites(string userId, string teamId)
        {
            return FavoritesDataAccess.GetAssignmentFavoritesByUserAndTeam(userId, teamId);
        }
        public List<Trace.Common.Transactions.Models.AssignmentDetails> GetAssignmentsForTrackingNumber(int trackingNumber)
        {
            return AssignmentDataAccess.GetAssignmentByTrackingNumber(trackingNumber);
        }
        public string GetUserName(string userId)
        {
            return AssignmentDataAccess.GetUserName(userId);
        }
        public string GetGroupName(string groupId)
        {
            return AssignmentDataAccess.GetGroupName(groupId);
        }

    }
}
