/*
 * Runs the actions attached to trace-event rules for a transaction. Each public method builds a
 * Transaction for the current server, reads the transaction's tran type and sub type, and loads
 * the rules for that pair from AldavoDb. It then keeps only the rules whose event type and action
 * fit that method. The rules' property bags supply the ids or fax numbers to act on: security
 * transfers go to AssignPermissions, assignments to SetUserID and SetTeamID, fax forwards to
 * Fax.SubmitFax or to the faxforward queue as JSON, and mark-complete to MarkFaxCertDone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using Trace.Common.Indexing;
using Trace.Common.Queues;
using Trace.Common.Queues.Messages;
using Trace.Common.Setup;
using Trace.Common.Transactions.Faxes;
using Trace.Common.Transactions.Models;
using LandaRen.Core;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions
{
    public class RulesProcessor
    {
        public RulesProcessor(Server currentServer)
        {
            CurrentServer = currentServer;
        }

        protected Server CurrentServer { get; set; }

        /// <summary>
        /// Process security transfers by event (e.g. trigger
        /// security transfers based on the occurrence of a 
        /// trace event)
        /// </summary>
        /// <param name="trackingNumber">Tracking Number</param>
        /// <param name="idValue">ID that's going to be assigned security</param>
        /// <param name="transOwnerType">Whether or not it's a team/user getting security</param>
        /// <param name="eventType">Type of event that has been triggered</param>
        public void ProcessSecurityGroupAssignmentsForEvent(int trackingNumber, string idValue, TransactionEventPropertySecurityTransferTypes transOwnerType, TransactionEventTypes eventType)
        {
            var transaction = new Transaction(CurrentServer);
            var transTranType = transaction.GetTransactionTranType(trackingNumber);
            var transSubType = transaction.GetSubType(trackingNumber);

            // The owner type picks which property type acts as the trigger filter; every property
            // of any other type is a target that receives security.
            var ownerType = transOwnerType == TransactionEventPropertySecurityTransferTypes.Team ? "TEAM" : "USER";

            var rules = TransactionEventRule.GetRulesWithProperties(transTranType, transSubType, CurrentServer.AldavoDb)
                .Where(e => e.EventType == eventType && e.EventAction == TransactionEventActions.SecurityTransfer).ToList();

            foreach (var rule in rules)
            {
                // The flag and target list are set once per rule, so they carry over across all of
                // that rule's event properties.
                var usersGroupsToBeAssignSecurity = new List<string>();
                var shouldProceed = false;
                foreach (var eventProperty in rule.EventProperties)
                {
                    var propertyBag = eventProperty.GetPropertyBag();
                    foreach (var obj in propertyBag.Properties)
                    {

                        // The type test uses current-culture, case-insensitive comparison, while
                        // the value test below is ordinal and case-sensitive. Example: owner USER
                        // and idValue "u1": a USER/"u1" property sets the flag, a USER/"u2"
                        // property is ignored, and a property of any other type adds its value to
                        // the targets.
                        if (string.Equals(obj.PropertyType, ownerType, StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (obj.PropertyValue == idValue)
                            {
                                shouldProceed = true;
                            }
                        }
                        else
                        {
                            usersGroupsToBeAssignSecurity.Add(obj.PropertyValue);
                        }
                    }

                    // should proceed and has users/groups to assign security to
                    if (shouldProceed && usersGroupsToBeAssignSecurity.Count > 0)
                    {
                        // Assignment needs both a matching trigger property and at least one
                        // target; a rule whose properties are all of the owner type assigns
                        // nothing.
                        transaction.AssignPermissions(trackingNumber, usersGroupsToBeAssignSecurity);
                    }
                }
            }
        }

        /// <summary>
        /// Process transaction assignment by event (e.g. assign
        /// transactions to users/teams on trace event occurrence)
        /// </summary>
        /// <param name="trackingNumber">Tracking Number</param>
        /// <param name="eventType">Type of event that has been triggered</param>
        public void ProcessTransactionAssignmentForEvent(int trackingNumber, TransactionEventTypes eventType)
        {
            var transaction = new Transaction(CurrentServer);
            var transTranType = transaction.GetTransactionTranType(trackingNumber);
            var subType = transaction.GetSubType(trackingNumber);

            var USER_ID = string.Empty;
            var TEAM_ID = string.Empty;

            // Only the first matching Assignment rule is used, and only its first event property
            // bag is read.
            var rule = TransactionEventRule.GetRulesWithProperties(transTranType, subType, CurrentServer.AldavoDb)
                .FirstOrDefault(e => e.EventType == eventType && e.EventAction == TransactionEventActions.Assignment);

            if (rule != null)
            {
                var propertyBag = rule.EventProperties.First().GetPropertyBag();

                // Types are tested by uppercase substring, so "AssignUser" counts as a user and
                // "TeamId" as a team; a type containing both counts as a user. When several
                // properties match, the last value wins.
                foreach (var obj in propertyBag.Properties)
                {
                    if (obj.PropertyType.ToUpper().Contains("USER")) { USER_ID = obj.PropertyValue; }
                    else if (obj.PropertyType.ToUpper().Contains("TEAM")) { TEAM_ID = obj.PropertyValue; }
                }

                // Empty ids leave the current user or team unchanged, so a rule naming only a team
                // sets only the team.
                if (!string.IsNullOrEmpty(USER_ID)) transaction.SetUserID(trackingNumber, USER_ID);
                if (!string.IsNullOrEmpty(TEAM_ID)) transaction.SetTeamID(trackingNumber, TEAM_ID);
            }
        }

        /// <summary>
        /// Process fax forwarding based on event (e.g auto forward faxes on trace event occurrence)
        /// </summary>
        /// <param name="trackingNumber">Tracking Number</param>
        /// <param name="eventType">Type of event that has been triggered</param>
        public void ProcessFaxForwardingForEvent(int trackingNumber, TransactionEventTypes eventType)
        {
            var transaction = new Transaction(CurrentServer);
            var userId = transaction.GetTransactionUserID(trackingNumber);
            var transTranType = transaction.GetTransactionTranType(trackingNumber);
            var subType = transaction.GetSubType(trackingNumber);

            // Values from every property of every matching Fax rule are gathered, with no
            // de-duplication and no check of property type.
            var rules = TransactionEventRule.GetRulesWithProperties(transTranType, subType, CurrentServer.AldavoDb)
                .Where(e => e.EventType == eventType && e.EventAction == TransactionEventActions.Fax).ToList();

            var fwdFax = new Collection<string>();
            foreach (var rule in rules)
            {
                foreach (var eventProperty in rule.EventProperties)
                {
                    var propBag = eventProperty.GetPropertyBag();

                    foreach (var obj in propBag.Properties)
                    {
                        fwdFax.Add(obj.PropertyValue);
                    }
                }
            }

            // With no numbers gathered, no fax is submitted.
            if (fwdFax.Count <= 0) return;

            var fax = new Fax(CurrentServer);
            // The fax goes out under the transaction's current user, with no cover sheet selected.
            fax.SubmitFax(trackingNumber, fwdFax, "RULES", userId, null, new FaxCoverSheet { IsCoversheetSelected = false }, "FC-FORWARD");
        }

        /// <summary>
        /// Forwards an inbound fax to the numbers listed in FaxAutoForward rules whose DNIS
        /// property matches the number the fax came in on. It does this by queuing a message rather
        /// than submitting a fax here.
        /// </summary>
        public void ProcessInboundFaxAutoForwarding(int trackingNumber, string sourceDnis)
        {
            var transaction = new Transaction(CurrentServer);
            var sendingUser = transaction.GetTransactionUserID(trackingNumber);
            var transTranType = transaction.GetTransactionTranType(trackingNumber);
            var subType = transaction.GetSubType(trackingNumber);
            var rules = TransactionEventRule.GetRulesWithProperties(transTranType, subType, CurrentServer.AldavoDb)
                .Where(e => e.EventType == TransactionEventTypes.InboundFaxReceived && e.EventAction == TransactionEventActions.FaxAutoForward)
                .ToList();

            var fwdFax = new List<string>();

            foreach (var rule in rules)
            {
                foreach (var eventProperty in rule.EventProperties)
                {
                    var propertyBag = eventProperty.GetPropertyBag();

                    // Only the first DNIS-typed property of each bag is compared. A bag with none
                    // yields null and is skipped, because null never equals the uppercased source.
                    // Example: source "d100" against a bag holding DNIS "D100" plus two other
                    // properties adds those two values.
                    var foundDnis = propertyBag.Properties.Where(e => e.PropertyType.ToUpper() == "DNIS")
                        .FirstOrDefault();

                    if (foundDnis?.PropertyValue.ToUpper() == sourceDnis.ToUpper())
                    {
                        fwdFax.AddRange(propertyBag.Properties.Where(e => e.PropertyType.ToUpper() != "DNIS")
                            .Select(e => e.PropertyValue).ToList());
                    }
                }
            }

            if (fwdFax.Count > 0)
            {
                var messageQueue = MessageQueue.GetMessageQueue("faxforward", CurrentServer.AldavoDb);
                // A missing queue is logged as a warning and the method returns, so nothing is
                // forwarded for that fax.
                if (messageQueue == null)
                {
                    Log.LogDetail(LandaRen.Core.ApplicationEnum.TraceServer, 
                        "RulesProcessor.ProcessInboundFaxAutoForwarding", 
                        "Failed to retrieve the faxforward message queue.",
                        trackingNumber,
                        TraceEventType.Warning);
                    return;
                }

                // The sending team is the home team of the transaction's user. All cover sheet
                // text is empty, no cover sheet is selected, and every page of the source
                // transaction is forwarded.
                var message = new FaxForwardMessage
                {
                    SourceTrackingNumber = trackingNumber,
                    IsAddingAttachment = false,
                    IsConfirmationFax = false,
                    FaxNumbers = fwdFax,
                    IsUsingAllPages = true,
                    SendingUser = sendingUser,
                    SendingTeam = Team.GetHomeTeamIDForUser(sendingUser, CurrentServer.AldavoDb),
                    Coversheet = new FaxCoverSheet
                    {
                        IsCoversheetSelected = false,
                        Company = string.Empty,
                        FaxSender = string.Empty,
                        FaxDestination = string.Empty,
                        ToLocation = string.Empty,
                        Notes = string.Empty,
                        Subject = string.Empty
                    },
                };

                // The message is serialized as indented JSON with Newtonsoft.Json, and only that
                // string is placed on the queue.
                messageQueue.SendMessage(Newtonsoft.Json.JsonConvert.SerializeObject(message, Newtonsoft.Json.Formatting.Indented));
            }
        }

        /// <summary>
        /// Process Mark as complete based on event (e.g Complete on trace event occurence)
        /// </summary>
        /// <param name="trackingNumber">Tracking Number</param>
        /// <param name="eventType">Type of event that has been triggered</param>
        public void ProcessMarkCompleteForEvent(int trackingNumber, TransactionEventTypes eventType, string userId)
        {
            var transaction = new Transaction(CurrentServer);
            var transTranType = transaction.GetTransactionTranType(trackingNumber);
            // Only transactions whose tran type is "FCI", in any letter case, are handled; all
            // others return before the sub type or rules are read.
            if (!string.Equals(transTranType, "FCI", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            var transSubType = transaction.GetSubType(trackingNumber);
            var teamManager = new Team(CurrentServer);
            // Looking up the user's home team lets a rule name either the user or that team.
            var teamId = teamManager.GetHomeTeamIDForUser(userId);

            var rule = TransactionEventRule.GetRulesWithProperties(transTranType, transSubType, CurrentServer.AldavoDb)
                .FirstOrDefault(e => e.EventType == eventType && e.EventAction == TransactionEventActions.MarkAsCompleted);

            // The null-conditional steps make a missing rule, an empty property list or no
            // matching value all end with item null, and then nothing happens.
            var propertyBag = rule?.EventProperties.FirstOrDefault()?.GetPropertyBag();
            // Values are compared exactly and case-sensitively; the first property equal to either
            // the user id or the home team id is enough.
            var item = propertyBag?.Properties.FirstOrDefault(e => e.PropertyValue == userId || e.PropertyValue == teamId);
            if(item != null)
            {
                var fax = new Fax(CurrentServer);                
                // Completion is recorded as done by the trace system, not by userId.
                fax.MarkFaxCertDone(trackingNumber, TransactionActivityEventProcessorTypes.TraceSystem, null);
            }
        }
    }
}
