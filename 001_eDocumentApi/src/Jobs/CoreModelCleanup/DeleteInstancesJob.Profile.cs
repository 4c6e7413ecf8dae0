using System;
using eDocument.Model;

namespace eDocument.Api.Jobs.CoreModelCleanup
{
    public partial class DeleteInstancesJob
    {
        /// <summary>Deletes the customer's instances that the profile says are due; returns what it did, for the log.</summary>
        private string ExecuteDeleteProfile(EdocContext db, bool dryRun, Customer customer, DeleteProfile deleteProfile)
        {
            throw new NotImplementedException();
        }
    }
}
