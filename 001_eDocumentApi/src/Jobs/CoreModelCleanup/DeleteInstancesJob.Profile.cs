using System;
using System.Collections.Generic;
using System.Linq;
using eDocument.Model;

namespace eDocument.Api.Jobs.CoreModelCleanup
{
    public partial class DeleteInstancesJob
    {
        /// <summary>
        /// Goes through the customer's instances that still have their core model. An instance is kept while it is part
        /// of a workflow, has aborted processes, was submitted but none of its processes has run, or its time in the
        /// profile has not run out: a saved instance LoggedIn_DeleteSaved minutes after its last change, a submitted one
        /// LoggedIn_DeleteSubmitted (submitted by a user) or Anonymous_DeleteSubmitted minutes after submission. A saved
        /// instance is deleted with its row; of a submitted one the core model and attachments go and the row stays.
        /// Reasons are recorded on the kept instances unless it is a dry run. Returns what it did, for the log.
        /// </summary>
        private string ExecuteDeleteProfile(EdocContext db, bool dryRun, Customer customer, DeleteProfile deleteProfile)
        {
            var deleted = new List<string>();
            var kept = new List<string>();
            DateTime now = DateTime.Now;
            foreach (Guid instanceId in GetInstancesWithCoreModel(db, customer.Id))
            {
                InstanceInfo info = GetInstanceInfo(db, instanceId);
                NotDeletedReason? reason = GetNotDeletedReason(info, deleteProfile, now, out string reasonInfo);
                if (reason != null)
                {
                    kept.Add($"{info.Instance.RefId} ({reason})");
                    if (!dryRun)
                        _deleteUtil.SetNotDeletedReason(reason.Value, reasonInfo, db, info.Instance);
                    continue;
                }

                _deleteUtil.Delete(db, info.Instance, !info.Instance.IsSubmitted, dryRun);
                deleted.Add(info.Instance.RefId);
            }

            string result = $"{customer.Username}: {(dryRun ? "dry run, would delete" : "deleted")} {deleted.Count} [{string.Join(", ", deleted)}], kept {kept.Count} [{string.Join(", ", kept)}]";
            Log.Info(result);
            return result;
        }

        private static InstanceInfo GetInstanceInfo(EdocContext db, Guid instanceId)
        {
            Instance instance = db.Instances.Single(i => i.Id == instanceId);
            return new InstanceInfo
            {
                Instance = instance,
                Aborted = db.AbortedProcesses.Where(p => p.InstanceId == instanceId).ToList(),
                Executed = db.ExecutedProcesses.Where(p => p.InstanceId == instanceId).ToList(),
                Tasks = db.InstanceTasks.Where(t => t.RootInstanceId == instanceId).ToList(),
                Subscription = (from version in db.TemplateVersions
                                join subscription in db.Subscriptions on version.TemplateId equals subscription.TemplateId
                                where version.Id == instance.TemplateVersionId && subscription.SubscribedByCustomerId == instance.CustomerId
                                select subscription).FirstOrDefault()
            };
        }

        private static NotDeletedReason? GetNotDeletedReason(InstanceInfo info, DeleteProfile deleteProfile, DateTime now, out string reasonInfo)
        {
            reasonInfo = null;
            Instance instance = info.Instance;
            if (info.Subscription?.FlowProcessId != null || info.Tasks.Count > 0)
                return NotDeletedReason.IsPartOfWorkflow;

            if (info.Aborted.Count > 0)
            {
                reasonInfo = string.Join("; ", info.Aborted.Select(p => p.Message));
                return NotDeletedReason.HasAbortedProcesses;
            }

            if (!instance.IsSubmitted)
                return Timeout(deleteProfile.LoggedIn_DeleteSaved, instance.UpdatedOn ?? instance.CreatedOn, now,
                               NotDeletedReason.TimeoutForSavedInstanceNotSet, NotDeletedReason.TimeoutForSavedInstanceNotElapsed, out reasonInfo);

            if (info.Executed.Count == 0)
                return NotDeletedReason.NoExecutedProcesses;

            DateTime submittedOn = instance.SubmittedOn ?? instance.UpdatedOn ?? instance.CreatedOn;
            return string.IsNullOrEmpty(instance.SubmituserUsername)
                ? Timeout(deleteProfile.Anonymous_DeleteSubmitted, submittedOn, now,
                          NotDeletedReason.TimeoutForAnonSubmittedInstanceNotSet, NotDeletedReason.TimeoutForAnonSubmittedInstanceNotElapsed, out reasonInfo)
                : Timeout(deleteProfile.LoggedIn_DeleteSubmitted, submittedOn, now,
                          NotDeletedReason.TimeoutForLoggedInSubmittedInstanceNotSet, NotDeletedReason.TimeoutForLoggedInSubmittedInstanceNotElapsed, out reasonInfo);
        }

        /// <summary>Null when the minutes have run out since the time; else why not.</summary>
        private static NotDeletedReason? Timeout(int? minutes, DateTime since, DateTime now, NotDeletedReason notSet, NotDeletedReason notElapsed, out string reasonInfo)
        {
            reasonInfo = null;
            if (minutes == null)
                return notSet;

            DateTime due = since.AddMinutes(minutes.Value);
            if (due <= now)
                return null;

            reasonInfo = "Due " + due.ToString("s");
            return notElapsed;
        }
    }
}
