/*
 * Records a user's feedback on the automated indexing of one page by handing it to a data-access
 * object bound to the current server's database.
 */
namespace Trace.Common.AutomatedDocumentIndexing {
    using Trace.Common.AutomatedDocumentIndexing.DataAccess;

    using LandaRen.Core.Servers;

    public class AutoIndexFeedback {
        private Server CurrentServer { get; set; }

        public AutoIndexFeedback(Server currentServer) {
            this.CurrentServer = currentServer;
        }

        /// <summary>
        /// A comment is kept only for the Other type. Blank text becomes a fixed placeholder, and
        /// text over 50 characters is cut to its first 50. Every other type stores a null comment.
        /// </summary>
        public void InsertAutoIndexFeedback(int trackingNumber, int? patientNumber, int pageNumber, string userId, AutoIndexFeedbackType feedback, string feedbackComment) {
            var autoIndexFeedbackDao = new AutoIndexFeedbackDataAccess(CurrentServer.AldavoDb);

            string comment = null;

            if (feedback == AutoIndexFeedbackType.Other) {
                comment = string.IsNullOrWhiteSpace(feedbackComment) ? "No comment provided" : feedbackComment;
                comment = comment.Length > 50 ? comment.Substring(0, 50) : comment;
            }

            autoIndexFeedbackDao.InsertAutoIndexFeedback(trackingNumber, patientNumber, pageNumber, userId, feedback, comment);
        }
    }
}
