/*
 * Wraps SQL Server stored procedures with Dapper to manage workflow queues. It creates, lists,
 * renames, retires and deletes queues, links them to teams and hospitals with a display order,
 * places tracking numbers into queues and records queue history. Every method opens its own
 * SqlConnection from the stored string and disposes it on return, so this class never groups
 * related calls, such as a placement and its history row, into one unit. Arguments go as anonymous
 * objects whose property names become procedure parameter names, and reads are materialized into
 * lists before the connection closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using System.Data.SqlClient;
using Trace.Common.Transactions.Queues.Models.Query;
using Trace.Common.Transactions.Queues.Models.Table;

namespace Trace.Common.Transactions.Queues.DataAccess
{
    internal class WorkflowDataAccess
    {
        /// <summary>
        /// Read-only after construction; each method builds a new SqlConnection from it rather than
        /// holding one open.
        /// </summary>
        private readonly string _connectionString;

        /// <summary>
        /// Stores the string without validation; a null or malformed value fails only once a method
        /// creates or opens a connection.
        /// </summary>
        public WorkflowDataAccess(string connectionString)
        {
            _connectionString = connectionString;
        }


        /// <summary>
        /// Sends only creator, name and description. The item's WorkflowQueueId, CreatedDate and
        /// retirement fields are not passed, and nothing the procedure generates is read back.
        /// </summary>
        internal void Create(WorkflowQueueItem item)
        {
            // Dapper opens the closed connection for the call; using var disposes it when the
            // method exits, exceptions included.
            using var connection = new SqlConnection(_connectionString);
            // These property names become @createdByTraceUserId, @queueName and @queueDescription,
            // so renaming one breaks the binding to the procedure.
            connection.Execute(
                "WorkflowQueues_Create",
                new
                {
                    createdByTraceUserId = item.CreatedByTraceUserId,
                    queueName = item.QueueName,
                    queueDescription = item.QueueDescription
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }



        /// <summary>
        /// Links a queue to a team at the given display order; the item's WorkflowTeamQueueId is
        /// not sent, and the affected-row count is discarded.
        /// </summary>
        internal void Create(WorkflowTeamQueueItem item)
        {
            using var connection = new SqlConnection(_connectionString);
            connection.Execute(
                "WorkflowTeamQueues_Create",
                new
                {
                    workflowQueueId = item.WorkflowQueueId,
                    teamId = item.TeamId,
                    displayOrder = item.DisplayOrder
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }

        /// <summary>
        /// Hospital counterpart of the team link: sends queue ID, hospital ID and display order
        /// only.
        /// </summary>
        internal void Create(WorkflowHospitalQueueItem item)
        {
            using var connection = new SqlConnection(_connectionString);
            connection.Execute(
                "WorkflowHospitalQueues_Create",
                new
                {
                    workflowQueueId = item.WorkflowQueueId,
                    hospitalId = item.HospitalId,
                    displayOrder = item.DisplayOrder
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }

        


        /// <summary>
        /// The only Create overload that returns a value, so its procedure must produce one row
        /// convertible to bool. A null team or hospital association goes as SQL NULL, and
        /// WorkflowTransactionId is not passed.
        /// </summary>
        internal bool Create(WorkflowTransactionItem item)
        {
            using var connection = new SqlConnection(_connectionString);
            var results = connection.Query<bool>(
                "WorkflowTransactions_Create",
                new
                {
                    trackingNumber = item.TrackingNumber,
                    workflowQueueId = item.WorkflowQueueId,
                    associatedTeamId = item.AssociatedTeamId,
                    associatedHospitalId = item.AssociatedHospitalId,
                    createdDate = item.CreatedDate
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
            // Single() throws InvalidOperationException on zero or several rows, so an empty
            // result makes this method throw rather than return false. Example: one row holding 1
            // gives true; one row holding 0 gives false.
            return results.Single();
        }



        /// <summary>
        /// Writes one history entry from all item fields except its own ID. It uses its own
        /// connection, so it is not tied to a placement made by Create(WorkflowTransactionItem).
        /// </summary>
        internal void Create(WorkflowTransactionQueueHistoryItem item)
        {
            using var connection = new SqlConnection(_connectionString);
            connection.Execute(
                "WorkflowTransactionQueueHistory_Create",
                new
                {
                    trackingNumber = item.TrackingNumber,
                    workflowQueueId = item.WorkflowQueueId,
                    createdByTraceUserId = item.CreatedByTraceUserId,
                    createdByTraceSystem = item.CreatedByTraceSystem,
                    createdDate = item.CreatedDate,
                    createdForTeamId = item.CreatedForTeamId,
                    createdForHospitalId = item.CreatedForHospitalId,
                    isAssigning = item.IsAssigning
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }

        /// <summary>
        /// Removes one queue-hospital link matched on both IDs; because the row count is discarded,
        /// a missing link raises no error here.
        /// </summary>
        internal void DeleteHospitalQueueAssociation(int workflowQueueId, int hospitalId)
        {
            using var connection = new SqlConnection(_connectionString);
            connection.Execute(
                "WorkflowHospitalQueues_Delete",
                new
                {
                    workflowQueueId = workflowQueueId,
                    hospitalId = hospitalId
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }




        /// <summary>
        /// Passes the hospital ID alone, so rows are matched by hospital only, unlike
        /// DeleteHospitalQueueAssociation, which also narrows by queue.
        /// </summary>
        internal void DeleteHospitalQueues(int hospitalId)
        {
            using var connection = new SqlConnection(_connectionString);
            connection.Execute(
                "WorkflowHospitalQueues_DeleteHospitalAll",
                new
                {
                    hospitalId = hospitalId
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }


        /// <summary>
        /// Deletes by queue ID; RetireQueue is the separate call that records a retiring user
        /// instead.
        /// </summary>
        internal void DeleteQueue(int workflowQueueId)
        {
            using var connection = new SqlConnection(_connectionString);
            connection.Execute(
                "WorkflowQueues_Delete",
                new
                {
                    workflowQueueId = workflowQueueId
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }




        /// <summary>
        /// Team counterpart of DeleteHospitalQueueAssociation, matching on queue and team IDs.
        /// </summary>
        internal void DeleteTeamQueueAssociation(int workflowQueueId, int teamId)
        {
            using var connection = new SqlConnection(_connectionString);
            connection.Execute(
                "WorkflowTeamQueues_Delete",
                new
                {
                    workflowQueueId = workflowQueueId,
                    teamId = teamId
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }

        /// <summary>
        /// Passes only the team ID; team counterpart of DeleteHospitalQueues.
        /// </summary>
        internal void DeleteTeamQueues(int teamId)
        {
            using var connection = new SqlConnection(_connectionString);
            connection.Execute(
                "WorkflowTeamQueues_DeleteTeamAll",
                new
                {
                    teamId = teamId
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }


        /// <summary>
        /// Takes teamId before hospitalId, and nulls go as SQL NULL. How the procedure compares
        /// NULL with stored associations decides which placements are removed.
        /// </summary>
        internal void DeleteTransactionQueue(int trackingNumber, int? teamId, int? hospitalId, int workflowQueueId)
        {
            using var connection = new SqlConnection(_connectionString);
            connection.Execute(
                "WorkflowTransactions_Delete",
                new
                {
                    trackingNumber = trackingNumber,
                    teamId = teamId,
                    hospitalId = hospitalId,
                    workflowQueueId = workflowQueueId
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }




        /// <summary>
        /// Columns map to properties by name: unmatched columns are ignored, and properties without
        /// a column keep their defaults. No rows yields an empty list, not null.
        /// </summary>
        internal List<WorkflowQueueHospitalsQuery> GetHospitalQueues(int hospitalId)
        {
            using var connection = new SqlConnection(_connectionString);
            var results = connection.Query<WorkflowQueueHospitalsQuery>(
                "WorkflowHospitalQueues_RetrieveHospital",
                new
                {
                    hospitalId = hospitalId
                }
                , commandType: System.Data.CommandType.StoredProcedure
            ).ToList();
            return results;
        }


        /// <summary>
        /// Uses a different procedure with no filter argument but returns the same row type.
        /// </summary>
        internal List<WorkflowQueueHospitalsQuery> GetHospitalQueues()
        {
            using var connection = new SqlConnection(_connectionString);
            var results = connection.Query<WorkflowQueueHospitalsQuery>(
                "WorkflowHospitalQueues_Retrieve"
                , commandType: System.Data.CommandType.StoredProcedure
            ).ToList();
            return results;
        }

        /// <summary>
        /// No filter is passed; IsRetired and HasItemsMapped on each row let callers separate
        /// retired or in-use queues.
        /// </summary>
        internal List<WorkflowQueueQuery> GetQueues()
        {
            using var connection = new SqlConnection(_connectionString);
            var results = connection.Query<WorkflowQueueQuery>(
                "WorkflowQueues_Retrieve"
                , commandType: System.Data.CommandType.StoredProcedure
            ).ToList();
            return results;
        }


        /// <summary>
        /// Returns WorkflowQueueTeamQuery, which has no team name, whereas the parameterless
        /// overload returns WorkflowQueueTeamsQuery with TeamName.
        /// </summary>
        internal List<WorkflowQueueTeamQuery> GetTeamQueues(int teamId)
        {
            using var connection = new SqlConnection(_connectionString);
            var results = connection.Query<WorkflowQueueTeamQuery>(
                "WorkflowTeamQueues_RetrieveTeam",
                new
                {
                    teamId = teamId
                }
                , commandType: System.Data.CommandType.StoredProcedure
            ).ToList();
            return results;
        }

        internal List<WorkflowQueueTeamsQuery> GetTeamQueues()
        {
            using var connection = new SqlConnection(_connectionString);
            var results = connection.Query<WorkflowQueueTeamsQuery>(
                "WorkflowTeamQueues_Retrieve"
                , commandType: System.Data.CommandType.StoredProcedure
            ).ToList();
            return results;
        }

        /// <summary>
        /// Reads back entries written by the history Create overload, enriched with names and a
        /// QueueRetired flag; row order is whatever the procedure returns.
        /// </summary>
        internal List<WorkflowTransactionHistoryQuery> GetTransactionHistory(int trackingNumber)
        {
            using var connection = new SqlConnection(_connectionString);
            var results = connection.Query<WorkflowTransactionHistoryQuery>(
                "WorkflowTransactionQueueHistory_Retrieve",
                new
                {
                    trackingNumber = trackingNumber
                }
                , commandType: System.Data.CommandType.StoredProcedure
            ).ToList();
            return results;
        }

        /// <summary>
        /// Team and hospital are optional filters sent as NULL when absent; arguments run
        /// trackingNumber, teamId, hospitalId, as in DeleteTransactionQueue.
        /// </summary>
        internal List<WorkflowTransactionQuery> GetTransactionQueues(int trackingNumber, int? teamId, int? hospitalId)
        {
            using var connection = new SqlConnection(_connectionString);
            var results = connection.Query<WorkflowTransactionQuery>(
                "WorkflowTransactions_Retrieve",
                new { 
                    hospitalId = hospitalId,
                    teamId = teamId,
                    trackingNumber = trackingNumber
                }
                , commandType: System.Data.CommandType.StoredProcedure
            ).ToList();
            return results;
        }


        internal bool QueueCanBeMapped(int workflowQueueId, int? hospitalId, int? teamId)
        {
            using var connection = new SqlConnection(_connectionString);
            var results = connection.Query<bool>(
                "WorkflowQueues_CanBeMapped",
                new
                {
                    workflowQueueId = workflowQueueId,
                    hospitalQueue = hospitalId,
                    teamId = teamId
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
            // As in Create(WorkflowTransactionItem), exactly one row is required or Single()
            // throws.
            return results.Single();
        }






        /// <summary>
        /// No retire date is passed, so any stored retirement date comes from the procedure.
        /// </summary>
        internal void RetireQueue(int workflowQueueId, int retiredByTraceUserId)
        {
            using var connection = new SqlConnection(_connectionString);
            connection.Execute(
                "WorkflowQueues_Retire",
                new
                {
                    workflowQueueId = workflowQueueId,
                    retiredByTraceUserId = retiredByTraceUserId
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }



        /// <summary>
        /// The overload is chosen at compile time by argument type; it finds the link by queue and
        /// hospital IDs and applies the item's DisplayOrder.
        /// </summary>
        internal void UpdateDisplayOrder(WorkflowHospitalQueueItem hospitalQueue)
        {
            using var connection = new SqlConnection(_connectionString);
            connection.Execute(
                "WorkflowHospitalQueues_SetDisplayOrder",
                new
                {
                    workflowQueueId = hospitalQueue.WorkflowQueueId,
                    hospitalId = hospitalQueue.HospitalId,
                    displayOrder = hospitalQueue.DisplayOrder
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }

        /// <summary>
        /// Despite the parameter name, this overload takes a team link and calls the team
        /// procedure, matching on queue and team IDs.
        /// </summary>
        internal void UpdateDisplayOrder(WorkflowTeamQueueItem hospitalQueue)
        {
            using var connection = new SqlConnection(_connectionString);
            connection.Execute(
                "WorkflowTeamQueues_SetDisplayOrder",
                new
                {
                    workflowQueueId = hospitalQueue.WorkflowQueueId,
                    teamId = hospitalQueue.TeamId,
                    displayOrder = hospitalQueue.DisplayOrder
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }

        /// <summary>
        /// Both strings are sent as given, and a null reaches the procedure as SQL NULL.
        /// </summary>
        internal void UpdateQueue(int workflowQueueId, string queueName, string queueDescription)
        {
            using var connection = new SqlConnection(_connectionString);
            connection.Execute(
                "WorkflowQueues_Update",
                new
                {
                    workflowQueueId = workflowQueueId,
                    queueName = queueName,
                    queueDescription = queueDescription
                }
                , commandType: System.Data.CommandType.StoredProcedure
            );
        }
    }
}
