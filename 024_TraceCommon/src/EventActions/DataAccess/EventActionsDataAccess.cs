/*
 * Reads and writes the event action tables through Dapper against the database named by the
 * server's AldavoDb connection string. Callers add rows to EventActionQueue with
 * InsertEventQueueItem, read them back oldest first with GetAll, and delete each handled row with
 * Remove. Subscriptions in EventActions are created and deleted by Id, and looked up either by
 * user or by team through security group membership. Two checks stand apart: whether a mail domain
 * is listed through a stored procedure, and whether the EventActions table exists at all.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core.Servers;

namespace Trace.Common.EventActions.DataAccess
{
    /// <summary>
    /// Every method opens its own connection to CurrentServer.AldavoDb, so no call joins a
    /// caller's transaction.
    /// </summary>
    public class EventActionsDataAccess
    {
        /// <summary>
        /// Set once by the constructor; its AldavoDb string is read by every query below.
        /// </summary>
        private Server CurrentServer { get; set; }

        public EventActionsDataAccess(Server server)
        {
            CurrentServer = server;
        }

        public void InsertEventQueueItem(string eventName, string eventSource, int? targetTrackingNumber, string targetUserId, string targetTeamId)
        {
            using (var cn = new SqlConnection(CurrentServer.AldavoDb))
            {
                // Id and EventTimestamp are not written here, yet GetAll reads them back, so their
                // values come from the table itself. A null targetTrackingNumber is sent as a
                // database NULL.
                cn.Execute("INSERT INTO [EventActionQueue] ([EventName], [EventSourceApp], [TargetTrackingNumber], [TargetUserId], [TargetTeamId]) VALUES(@eventName, @eventSource, @targetTrackingNumber, @targetUserId, @targetTeamId)",
                    new{ eventName, eventSource, targetTrackingNumber, targetUserId, targetTeamId});
            }
        }

        public List<EventActionQueueItem> GetAll()
        {
            using (var cn = new SqlConnection(CurrentServer.AldavoDb))
            {
                // All three joins are LEFT, so a queue row with no matching AldaVo, fax or remote
                // ID row is still returned with those columns null. DestinationName is always an
                // empty string. A tracking number that matches two FC_FaxItems rows yields the
                // same queue item twice, with the same Id. Rows come back oldest EventTimestamp
                // first.
                return cn.Query<EventActionQueueItem>(@"SELECT eaq.Id, eaq.EventName, eaq.EventTimestamp, eaq.EventSourceApp, eaq.TargetTrackingNumber, eaq.TargetUserId, eaq.TargetTeamId, FC_FaxItems.DestFaxNo AS DestinationFaxNumber, '' AS DestinationName, FC_FaxItems.RemoteID AS RemoteID, FC_RemoteID.Description AS RemoteIDDescription, AldaVo.CreateDate AS RecordDate, Aldavo.TranType as ApplicationType 
                                                             FROM [EventActionQueue] eaq
                                                             LEFT JOIN AldaVo AS AldaVo 
		                                                        ON eaq.TargetTrackingNumber = AldaVo.TrackNo
                                                             LEFT JOIN FC_FaxItems AS FC_FaxItems 
		                                                        ON eaq.TargetTrackingNumber = FC_FaxItems.TrackNo
                                                             LEFT JOIN FC_RemoteID AS FC_RemoteID 
		                                                        ON FC_FaxItems.RemoteID = FC_RemoteID.RemoteID
                                                             ORDER BY EventTimestamp").ToList();
            }
        }

        public void Remove(int id)
        {
            using (var cn = new SqlConnection(CurrentServer.AldavoDb))
            {
                // Deleting an Id that no longer exists affects no rows and raises no error.
                cn.Execute("DELETE FROM [EventActionQueue] WHERE [Id] = @id", new { id });
            }
        }

        public List<Subscription> GetEventSubscriptionsForTeam(string eventName, string teamId)
        {
            using (var cn = new SqlConnection(CurrentServer.AldavoDb))
            {
                // Walks from the team to its security groups, then to their members, then to those
                // members' subscriptions for the event, and finally to user details. GROUP BY over
                // every selected column removes repeats: a user in two of the team's groups would
                // otherwise be returned once per group.
                return cn.Query<Subscription>(@"SELECT ea.Id, ea.[Action], ea.UserId, r.FirstName, r.LastName, r.EmailAddr AS Email1, r.AlphaPageEmail AS Email2, r.TextMessageEmail AS Email3, ea.EventType
                                                     FROM TeamSecGroup tsg
                                                     INNER JOIN SecGroupMembers sgm ON tsg.SecGroupID = sgm.SecGroupID
                                                     INNER JOIN [EventActions] ea ON sgm.RHA_ID = ea.UserID
                                                     INNER JOIN RHA r ON ea.UserID = r.RHA_ID
                                                     WHERE tsg.Team = @teamId AND ea.EventType = @eventName
                                                     GROUP BY ea.Id, ea.[Action], ea.UserID, r.FirstName, r.LastName, r.EmailAddr, r.AlphaPageEmail, r.TextMessageEmail, ea.EventType",
                    new { eventName, teamId}).ToList();
            }
        }

        public List<Subscription> GetEventSubscriptionsForUser(string eventName, string userId)
        {
            using (var cn = new SqlConnection(CurrentServer.AldavoDb))
            {
                // Same columns and grouping as the team query, but filtered directly by the user's
                // Id and the event name.
                return cn.Query<Subscription>(@"SELECT ea.Id, ea.[Action], ea.UserID, r.FirstName, r.LastName, r.EmailAddr AS Email1, r.AlphaPageEmail AS Email2, r.TextMessageEmail AS Email3, ea.EventType
                                                     FROM [EventActions] ea
                                                     INNER JOIN RHA r ON ea.UserID = r.RHA_ID
                                                     WHERE ea.UserID = @userId AND ea.EventType = @eventName
                                                     GROUP BY ea.Id, ea.[Action], ea.UserID, r.FirstName, r.LastName, r.EmailAddr, r.AlphaPageEmail, r.TextMessageEmail, ea.EventType",
                    new { eventName, userId }).ToList();
            }
        }

        public List<Subscription> GetAllSubscriptionsForUser(string userId)
        {
            using (var cn = new SqlConnection(CurrentServer.AldavoDb))
            {
                // Returns every subscription of the user, whatever its event type. As in the
                // queries above, the INNER JOIN to RHA drops subscriptions whose user has no RHA
                // row.
                return cn.Query<Subscription>(@"SELECT ea.Id, ea.[Action], ea.UserID, r.FirstName, r.LastName, r.EmailAddr AS Email1, r.AlphaPageEmail AS Email2, r.TextMessageEmail AS Email3, ea.EventType
                                                     FROM [EventActions] ea
                                                     INNER JOIN RHA r ON ea.UserID = r.RHA_ID
                                                     WHERE ea.UserID = @userId
                                                     GROUP BY ea.Id, ea.[Action], ea.UserID, r.FirstName, r.LastName, r.EmailAddr, r.AlphaPageEmail, r.TextMessageEmail, ea.EventType", new { userId}).ToList();
            }
        }

        public void DeleteSubscription(int id)
        {
            using (var cn = new SqlConnection(CurrentServer.AldavoDb))
            {
                // Removes one subscription by Id; the user's other subscriptions stay.
                cn.Execute("DELETE FROM [EventActions] WHERE [Id] = @id", new { id });
            }
        }

        public bool IsInTrustedDomain(string domain)
        {
            bool response;
            using (var cn = new SqlConnection(CurrentServer.AldavoDb))
            {
                // The stored procedure is asked about the domain under list Type 3. Any count
                // above zero gives true, and zero gives false.
                int count = cn.ExecuteScalar<int>("FC_Blacklist_ItemExists", new { ListCode = domain, Type = 3 }, commandType: System.Data.CommandType.StoredProcedure);

                if (count > 0)
                {
                    response = true;
                }
                else
                {
                    response = false;
                }
            }

            return response;
        }

        public bool IsEventActionAvailable()
        {

            // The IF/ELSE always yields exactly one row of 1 or 0, which the Single call below
            // needs. A 1 maps to true and means dbo.EventActions exists.
            string sql = $@"
                IF (EXISTS (SELECT * 
                 FROM INFORMATION_SCHEMA.TABLES 
                 WHERE TABLE_SCHEMA = 'dbo' 
                 AND  TABLE_NAME = 'EventActions'))
    SELECT 1
ELSE
	SELECT 0";

            using (var cn = new SqlConnection(CurrentServer.AldavoDb))
            {
                cn.Open();
                //Checks for the table existence, if result is 1 then we continue
                return cn.Query<bool>(sql).Single();
            }
        }



            public void CreateSubscription(string userId, string eventType, string action)
        {
            using (var cn = new SqlConnection(CurrentServer.AldavoDb))
            {
                // Parameters bind by name, so their order in the anonymous object need not match
                // the column list.
                cn.Execute("INSERT INTO [EventActions] ([EventType], [Action], [UserID]) VALUES(@eventType, @action, @userId)",
                    new { eventType, action, userId});
            }
        }
    }
}
