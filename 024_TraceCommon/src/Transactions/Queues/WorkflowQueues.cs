/*
 * Exposes workflow-queue operations for one server: creating queues, team and hospital queue
 * links, transaction placements and queue history; deleting, retiring and reordering them; and
 * reading queue lists. Every call is passed to a WorkflowDataAccess that the constructor builds
 * from the given server's AldavoDb, so an instance works against that one database for its whole
 * life. Apart from QueueCanBeMapped, which screens out invalid arguments before touching the data
 * layer, each method forwards its arguments unchanged and returns whatever the data layer returns.
 * The Create and UpdateDisplayOrder overloads are chosen by the item type passed in.
 */
using System.Collections.Generic;
using Trace.Common.Transactions.Queues.DataAccess;
using Trace.Common.Transactions.Queues.Models.Query;
using Trace.Common.Transactions.Queues.Models.Table;
using LandaRen.Core.Servers;

namespace Trace.Common.Transactions.Queues
{
    public class WorkflowQueues
    {
        /// <summary>
        /// Set once in the constructor and shared by every method; the class keeps no other state.
        /// </summary>
        private readonly WorkflowDataAccess _dataAccess;

        /// <summary>
        /// A null currentServer throws NullReferenceException here, because AldavoDb is read before
        /// anything else happens.
        /// </summary>
        public WorkflowQueues(Server currentServer)
        {
            _dataAccess = new WorkflowDataAccess(currentServer.AldavoDb);
        }

        public void Create(WorkflowQueueItem item)
        {
            _dataAccess.Create(item);
        }

        public void Create(WorkflowTeamQueueItem item)
        {
            _dataAccess.Create(item);
        }

        public void Create(WorkflowHospitalQueueItem item)
        {
            _dataAccess.Create(item);
        }

        /// <summary>
        /// Unlike the other Create overloads, this one passes back the data layer's boolean result,
        /// so callers can tell whether the transaction item was stored.
        /// </summary>
        public bool Create(WorkflowTransactionItem item)
        {
            return _dataAccess.Create(item);
        }

        public void Create(WorkflowTransactionQueueHistoryItem item)
        {
            _dataAccess.Create(item);
        }

        public void DeleteHospitalQueueAssociation(int workflowQueueId, int hospitalId)
        {
            _dataAccess.DeleteHospitalQueueAssociation(workflowQueueId, hospitalId);
        }

        public void DeleteHospitalQueues(int hospitalId)
        {
            _dataAccess.DeleteHospitalQueues(hospitalId);
        }

        public void DeleteQueue(int workflowQueueId)
        {
            _dataAccess.DeleteQueue(workflowQueueId);
        }

        public void DeleteTeamQueueAssociation(int workflowQueueId, int teamId)
        {
            _dataAccess.DeleteTeamQueueAssociation(workflowQueueId, teamId);
        }

        public void DeleteTeamQueues(int teamId)
        {
            _dataAccess.DeleteTeamQueues(teamId);
        }

        /// <summary>
        /// teamId and hospitalId are nullable and go to the data layer exactly as given, so the
        /// caller decides which owner, if any, narrows the deletion.
        /// </summary>
        public void DeleteTransactionQueue(int trackingNumber, int? teamId, int? hospitalId, int workflowQueueId)
        {
            _dataAccess.DeleteTransactionQueue(trackingNumber, teamId, hospitalId, workflowQueueId);
        }

        public List<WorkflowQueueHospitalsQuery> GetHospitalQueues(int hospitalId)
        {
            return _dataAccess.GetHospitalQueues(hospitalId);
        }

        public List<WorkflowQueueHospitalsQuery> GetHospitalQueues()
        {
            return _dataAccess.GetHospitalQueues();
        }

        public List<WorkflowQueueQuery> GetQueues()
        {
            return _dataAccess.GetQueues();
        }

        public List<WorkflowQueueTeamQuery> GetTeamQueues(int teamId)
        {
            return _dataAccess.GetTeamQueues(teamId);
        }

        public List<WorkflowQueueTeamsQuery> GetTeamQueues()
        {
            return _dataAccess.GetTeamQueues();
        }

        public List<WorkflowTransactionHistoryQuery> GetTransactionHistory(int trackingNumber)
        {
            return _dataAccess.GetTransactionHistory(trackingNumber);
        }

        /// <summary>
        /// Both owner filters default to null, so a call with only a tracking number asks for that
        /// transaction's queues without a team or hospital filter.
        /// </summary>
        public List<WorkflowTransactionQuery> GetTransactionQueues(int trackingNumber, int? teamId = null, int? hospitalId = null)
        {
            return _dataAccess.GetTransactionQueues(trackingNumber, teamId, hospitalId);
        }

        /// <summary>
        /// Returns false without a database call when the queue id is not positive or when neither
        /// owner is supplied; for example (5, null, null) and (0, 3, null) both give false. Only
        /// (5, 3, null)-style calls reach the data layer.
        /// </summary>
        public bool QueueCanBeMapped(int queueId, int? hospitalId, int? teamId)
        {
            if (queueId < 1 || (!hospitalId.HasValue && !teamId.HasValue))
            {
                return false;
            }

            return _dataAccess.QueueCanBeMapped(queueId, hospitalId, teamId);
        }

        /// <summary>
        /// The retiring user's id goes with the queue id, so the data layer can record who retired
        /// it; DeleteQueue is the separate removal path.
        /// </summary>
        public void RetireQueue(int workflowQueueId, int retiredByTraceUserId)
        {
            _dataAccess.RetireQueue(workflowQueueId, retiredByTraceUserId);
        }

        /// <summary>
        /// The hospital and team overloads share one name; the argument's type alone picks which
        /// kind of queue link is reordered.
        /// </summary>
        public void UpdateDisplayOrder(WorkflowHospitalQueueItem hospitalQueue)
        {
            _dataAccess.UpdateDisplayOrder(hospitalQueue);
        }

        public void UpdateDisplayOrder(WorkflowTeamQueueItem teamQueue)
        {
            _dataAccess.UpdateDisplayOrder(teamQueue);
        }

        public void UpdateQueue(int workflowQueueId, string queueName, string queueDescription)
        {
            _dataAccess.UpdateQueue(workflowQueueId, queueName, queueDescription);
        }
    }
}
