/*
 * A Quartz job that walks every customer and applies that customer's delete profile, or a default
 * profile when none exists, through ExecuteDeleteProfile. The whole job is skipped when a config
 * flag says deletion runs as a Windows service. It runs in dry-run mode unless the data-deletion
 * flag parses as true. One database context serves the entire run. A DeleteUtil is injected
 * alongside the database factory, and NotDeletedReason supplies the codes that
 * DeleteUtil.SetNotDeletedReason stores on an instance.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using eDocument.Core.Web;
using eDocument.Model;
using Quartz;

namespace eDocument.Api.Jobs.CoreModelCleanup
{
    // Deletes core model based on deleteprofiles connected to customers
    public partial class DeleteInstancesJob : IJob
    {
        private readonly DeleteUtil _deleteUtil;
        private readonly IDbFactory _dbFactory;
        private global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger<DeleteInstancesJob>();

        /// <summary>
        /// Values are stored as ints through SetNotDeletedReason, from IsPartOfWorkflow at 0 to
        /// TimeoutForAnonSubmittedInstanceNotElapsed at 8; reordering or inserting members changes
        /// the meaning of codes already saved.
        /// </summary>
        public enum NotDeletedReason
        {
            IsPartOfWorkflow,
            HasAbortedProcesses,
            NoExecutedProcesses,
            TimeoutForSavedInstanceNotSet,
            TimeoutForSavedInstanceNotElapsed,
            TimeoutForLoggedInSubmittedInstanceNotSet,
            TimeoutForLoggedInSubmittedInstanceNotElapsed,
            TimeoutForAnonSubmittedInstanceNotSet,
            TimeoutForAnonSubmittedInstanceNotElapsed,
        }

        /// <summary>
        /// Returns ids of instances whose core model is not yet marked deleted, comparing the
        /// consumerId argument with Instance.CustomerId; only ids are selected, so no entities are
        /// tracked.
        /// </summary>
        private List<Guid> GetInstancesWithCoreModel(EdocContext db, Guid consumerId)
        {
            IQueryable<Guid> instanceQuery = db.Instances
                                               .AsNoTracking()
                                               .Where(instance =>
                                                          instance.CustomerId == consumerId &&
                                                          instance.IsCoreModelDeleted == false)
                                               .Select(
                                                       instance => instance.Id);

            return instanceQuery.ToList(); // temp list of ids, eager loaded to avoid concurrency on "dirty reads" in order to avoid crap exeptions when processing the list.
        }

        public DeleteInstancesJob(DeleteUtil deleteUtil, IDbFactory dbFactory)
        {
            _deleteUtil = deleteUtil;
            _dbFactory = dbFactory;
        }

        public Task Execute(IJobExecutionContext context)
        {
            // A missing or unparsable setting leaves runAsWindowsService false, so by default the
            // job runs; only a value that parses as true makes it return without touching the
            // database.
            bool.TryParse(ConfigurationManager.AppSettings["eDocument.Api.RunDeleteInstancesAsWindowsService"],
                          out var runAsWindowsService);
            if (runAsWindowsService)
            {
                Log.Info($"DeleteService is set up as a Windows service, so no deletion is done now.");
                return Task.CompletedTask;
            }

            // logStr starts as the job type name and is replaced by each ExecuteDeleteProfile
            // result, so the error log shows the last value returned before a failure.
            var logStr = this.GetType().Name;

            try
            {
                using (var db = _dbFactory.CreateDbContext())
                {
                    // Customers are loaded untracked into an array up front, so the loop can query
                    // the same context while iterating.
                    var customers = db.Customers.AsNoTracking().ToArray();

                    // Dry run is the default and only a setting that parses as true turns it off.
                    // Example: "True" gives dryRun false, while a missing key or "yes" fails to
                    // parse and leaves dryRun true.
                    var dryRun = true;
                    if (bool.TryParse(ConfigurationSettings.AppSettings["eDocument.Api.DataDeletion.IsActive"],
                            out var isActive))
                        dryRun = !isActive;

                    if (dryRun)
                        Log.Debug($"DeleteService is NOT active (i.e. dryRun).");
                    else
                        Log.Debug($"DeleteService is active.");

                    foreach (var customer in customers)
                    {
                        // SingleOrDefault allows at most one profile per customer; more than one
                        // throws, which ends the run through the catch below.
                        var deleteProfile = db.DeleteProfiles.AsNoTracking()
                                              .SingleOrDefault(p => p.CustomerId == customer.Id);

                        if (deleteProfile != null)
                        {
                            // Missing timeouts are filled with defaults; the profile is untracked,
                            // so these values apply to this run only and are never written back.
                            if (deleteProfile.LoggedIn_DeleteSubmitted == null)
                                deleteProfile.LoggedIn_DeleteSubmitted =
                                    Constants.DefaultDeleteSubmittedInstancesAfterMinutes;

                            if (deleteProfile.LoggedIn_DeleteSaved == null)
                                deleteProfile.LoggedIn_DeleteSaved =
                                    Constants.DefaultDeleteSavedInstancesAfterMinutes;

                            if (deleteProfile.Anonymous_DeleteSubmitted == null)
                                deleteProfile.Anonymous_DeleteSubmitted =
                                    Constants.DefaultDeleteSubmittedInstancesAfterMinutes;
                        }
                        else
                        {
#pragma warning disable 0612
                            deleteProfile = new DeleteProfile
                            {
                                LoggedIn_DeleteSubmitted =
                                    Constants.DefaultDeleteSubmittedInstancesAfterMinutes,
                                Anonymous_DeleteSubmitted =
                                    Constants.DefaultDeleteSubmittedInstancesAfterMinutes,
                                LoggedIn_DeleteSaved = Constants.DefaultDeleteSavedInstancesAfterMinutes
                            };
#pragma warning restore 0612
                        }

                        logStr =
                            ExecuteDeleteProfile(db, dryRun, customer, deleteProfile);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged with logStr and rethrown as a JobExecutionException, which
                // stops processing of the remaining customers.
                Log.Error(logStr+" "+ex.Message, ex);
                throw new JobExecutionException(ex);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Pairs each delete profile with its customer in one inner join, so customers without a
        /// profile are left out; results are untracked and the context is disposed before
        /// returning, so the objects are detached.
        /// </summary>
        private List<DeleteProfileWithCustomer> GetDeleteProfiles()
        {
            using (var db = _dbFactory.CreateDbContext())
            {
                var deleteProfiles = db.DeleteProfiles
                                       .Join(db.Customers,
                                             deleteProfile => deleteProfile.CustomerId,
                                             customer => customer.Id,
                                             (deleteProfile, customer) => new DeleteProfileWithCustomer
                                             {
                                                 Customer = customer,
                                                 DeleteProfile = deleteProfile
                                             })
                                       .AsNoTracking()
                                       .ToList();
                return deleteProfiles;
            }
        }

        internal class InstanceInfo
        {
            public Instance Instance { get; set; }
            public List<AbortedProcess> Aborted { get; set; }
            public List<ExecutedProcessListItem> Executed { get; set; }
            public List<InstanceTask> Tasks { get; set; }
            public Subscription Subscription { get; set; }
        }

        /// <summary>
        /// One row of GetDeleteProfiles: a profile together with the customer it belongs to.
        /// </summary>
        public class DeleteProfileWithCustomer
        {
            public Customer Customer { get; set; }
            public DeleteProfile DeleteProfile { get; set; }
        }
    }
}
