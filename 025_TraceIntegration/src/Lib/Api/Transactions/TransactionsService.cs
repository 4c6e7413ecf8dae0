namespace Trace.Integration.Lib.Api.Transactions {
    using Trace.Common.Transactions;
    using Trace.Common.Transactions.Models;

    using LandaRen.Core;

    /// <summary>
    /// This class leverages the functionality of the <see cref="Trace.Common.Transactions.Transaction"/> class, providing a easily accessible interface 
    /// for the class's methods.
    /// </summary>
    public class TransactionsService {
        private Transaction _transaction;

        /// <summary>
        /// Constructor for dependency injection
        /// </summary>
        /// <param name="innerTransaction"></param>
        public TransactionsService(Transaction innerTransaction) {
            this._transaction = innerTransaction;
        }

        /// <summary>
        /// Make a query for a given track number and return a <see cref="TransactionRecord"/> object.
        /// </summary>
        /// <param name="trackingNumber"></param>
        /// <returns></returns>
        public TransactionRecord GetTransactionRecord(int trackingNumber) {
            return this._transaction.GetTransactionRecord(trackingNumber);
        }

        /// <summary>
        /// Query a new tracking number from the iQueue and allows for that tracking number
        /// to be assigned to an interface.
        /// </summary>
        /// <param name="rhaId"></param>
        /// <returns></returns>
        public int GetTrackingNumber(string rhaId) {
            return this._transaction.GetTrackingNumber(rhaId);
        }

        /// <summary>
        /// Sets the transaction status to "Hide", which prevents it from being seen in the main transaction queue.
        /// </summary>
        /// <param name="trackNo"></param>
        public void HideTransaction(int trackNo) {
            this._transaction.HideTransaction(trackNo);
        }

        /// <summary>
        /// Sets the transaction status to "", which allows it from being seen in the main transaction queue.
        /// </summary>
        /// <param name="trackNo"></param>
        public void UnhideTransaction(int trackNo) {
            this._transaction.UnhideTransaction(trackNo);
        }

        /// <summary>
        /// Assembles a transaction fax and pushes it to the EFAX fax queue for transmission.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="trackingNumber"></param>
        /// <param name="faxMessage"></param>
        /// <returns></returns>
        public bool QueueFax(string userId, int trackingNumber, string faxMessage) {
            return this._transaction.QueueFax(ApplicationEnum.Api, userId, trackingNumber, faxMessage);
        }

        /// <summary>
        /// Attempts to add a user to the list of users that have permission to a given transaction.
        /// </summary>
        /// <param name="trackNo"></param>
        /// <param name="userId"></param>
        public void AssignUser(int trackNo, string userId) {
            this._transaction.AssignUser(ApplicationEnum.Api, trackNo, userId);
        }

        /// <summary>
        /// Attempts to add a team to the list of teams that have permission to a given transaction.
        /// </summary>
        /// <param name="trackNo"></param>
        /// <param name="groupId"></param>
        public void AssignGroup(int trackNo, string groupId) {
            this._transaction.AssignGroup(ApplicationEnum.Api, trackNo, groupId);
        }

        /// <summary>
        /// Removes a permission based on a users, teams, or twsg id (applicationId), and indicating whether it is a user, team, application.
        /// </summary>
        /// <param name="trackNo"></param>
        /// <param name="isUser"></param>
        /// <param name="removalId"></param>
        /// <param name="auditUserId"></param>
        public void Unassign(int trackNo, bool isUser, string removalId, string auditUserId) {
            if (isUser) {
                this._transaction.UnassignUser(ApplicationEnum.Api, trackNo, removalId, auditUserId);
            }
            else {
                this._transaction.UnassignGroup(ApplicationEnum.Api, trackNo, removalId, auditUserId);
            }
        }

        /// <summary>
        /// Removes all permissions from a given transaction.
        /// </summary>
        /// <param name="trackNo"></param>
        public void UnassignAll(int trackNo) {
            this._transaction.UnassignAll(trackNo);
        }
    }
}
