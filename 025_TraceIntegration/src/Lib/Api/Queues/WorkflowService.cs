/*
 * Forwards workflow queue requests to one WorkflowQueues instance built from the server given to
 * the constructor. Reads cover all queues, team queues and hospital queues (each either all or by
 * id), and a transaction's queue assignments and history. Writes add an assignment, add a history
 * entry, or delete an assignment. No filtering, validation or caching happens here.
 */
using System.Collections.Generic;

using Trace.Common.Transactions.Queues;
using Trace.Common.Transactions.Queues.Models.Query;
using Trace.Common.Transactions.Queues.Models.Table;

using LandaRen.Core.Servers;

namespace Trace.Integration.Lib.Api.Queues
{
    public class WorkflowService
    {
        /// <summary>
        /// Kept only to construct _queues; no method reads it afterwards.
        /// </summary>
        private readonly Server _currentServer;
        private readonly WorkflowQueues _queues;

        public WorkflowService(Server currentServer)
        {
            _currentServer = currentServer;
            // Created once per service, so all calls on this instance share the same
            // WorkflowQueues.
            _queues = new WorkflowQueues(_currentServer);
        }

        public IEnumerable<WorkflowQueueQuery> GetQueues()
        {
            return _queues.GetQueues();
        }

        public IEnumerable<WorkflowQueueTeamsQuery> GetTeamQueues()
        {
            return _queues.GetTeamQueues();
        }

        public IEnumerable<WorkflowQueueTeamQuery> GetTeamQueues(int teamId)
        {
            return _queues.GetTeamQueues(teamId);
        }

        public IEnumerable<WorkflowQueueHospitalsQuery> GetHospitalQueues()
        {
            return _queues.GetHospitalQueues();
        }

        public IEnumerable<WorkflowQueueHospitalsQuery> GetHospitalQueues(int hospitalId)
        {
            return _queues.GetHospitalQueues(hospitalId);
        }

        public IEnumerable<WorkflowTransactionQuery> GetTransactionQueues(int trackingNumber)
        {
            return _queues.GetTransactionQueues(trackingNumber);
        }

        /// <summary>
        /// The overload is chosen by argument type. Only this assignment overload reports a result;
        /// the history overload returns nothing.
        /// </summary>
        public bool Create(WorkflowTransactionItem item)
        {
            return _queues.Create(item);
        }

        public void Create(WorkflowTransactionQueueHistoryItem item)
        {
            _queues.Create(item);
        }

        /// <summary>
        /// teamId and hospitalId are nullable and passed through as given, including null.
        /// </summary>
        public void DeleteTransactionQueue(int trackingNumber, int? teamId, int? hospitalId, int workflowQueueId)
        {
            _queues.DeleteTransactionQueue(trackingNumber, teamId, hospitalId, workflowQueueId);
        }

        public IEnumerable<WorkflowTransactionHistoryQuery> GetTransactionHistory(int trackingNumber)
        {
            return _queues.GetTransactionHistory(trackingNumber);
        }
    }
}
