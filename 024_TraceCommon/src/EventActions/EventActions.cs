/*
 * Wraps EventActionsDataAccess for a given server and passes most calls straight through. Only two
 * methods add logic. TriggerEvent drops the team target whenever a user target is given, and
 * IsInTrustedDomain reduces an email address to the part after its last "@" before asking the
 * database.
 */
using System;
using System.Collections.Generic;
using Trace.Common.EventActions.DataAccess;
using LandaRen.Core.Servers;

namespace Trace.Common.EventActions
{
    public class EventActions
    {
        private Server CurrentServer { get; set; }
        private EventActionsDataAccess DataAccess { get; set; }

        public EventActions(Server server)
        {
            CurrentServer = server;
            DataAccess = new EventActionsDataAccess(CurrentServer);
        }

        public void TriggerEvent(string eventName, string eventSource, int? targetTrackingNumber, string targetUserId, string targetTeamId)
        {
            // A user target overrides a team target: with userId "u1" and teamId "t1", the row is
            // queued with a null team.
            if (!string.IsNullOrEmpty(targetUserId)) { targetTeamId = null; }

            DataAccess.InsertEventQueueItem(eventName, eventSource, targetTrackingNumber, targetUserId, targetTeamId);
        }

        public List<EventActionQueueItem> GetAll()
        {
            return DataAccess.GetAll();
        }

        public void Remove(int id)
        {
            DataAccess.Remove(id);
        }

        public List<Subscription> GetEventSubscriptionsForTeam(string eventName, string teamId)
        {
            return DataAccess.GetEventSubscriptionsForTeam(eventName, teamId);
        }

        public List<Subscription> GetEventSubscriptionsForUser(string eventName, string userId)
        {
            return DataAccess.GetEventSubscriptionsForUser(eventName, userId);
        }

        public List<Subscription> GetAllSubscriptionsForUser(string userId)
        {
            return DataAccess.GetAllSubscriptionsForUser(userId);
        }

        public void DeleteSubscription(int id)
        {
            DataAccess.DeleteSubscription(id);
        }

        public void CreateSubscription(string userId, string eventType, string action)
        {
            DataAccess.CreateSubscription(userId, eventType, action);
        }

        public bool IsInTrustedDomain(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return false;
            }

            string[] splitAddress = address.Split(new[] {"@"}, StringSplitOptions.None);

            if (splitAddress?.Length < 2) { return false; }

            return DataAccess.IsInTrustedDomain(splitAddress[splitAddress.Length - 1]);
        }

        public bool IsEventActionAvailable()
        {
            return DataAccess.IsEventActionAvailable();
        }
    }
}
