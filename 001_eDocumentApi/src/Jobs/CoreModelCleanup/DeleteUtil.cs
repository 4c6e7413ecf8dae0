/*
 * Removes one instance's files and then either deletes its database row or only marks its core
 * model deleted. Delete builds a DeletionContext for the instance, runs its two file steps, then
 * calls UpdateOrDeleteRow. If either stage throws, RestoreFiles is called and the exception is
 * rethrown. PermanentlyDeleteFiles is reached only when both stages succeed. In a dry run every
 * stage still runs, but nothing is written to the database.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using eDocument.Api.Common;
using eDocument.Core.Web;
using eDocument.Model;

namespace eDocument.Api.Jobs.CoreModelCleanup
{
    public sealed class DeleteUtil:IApiService
    {
        private readonly IConfigurationSettings _configurationSettings;
        private IFileSystem _fileSystem;

        private static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger(typeof(DeleteUtil));

        public DeleteUtil(IConfigurationSettings configurationSettings, IFileSystem fileSystem)
        {
            _configurationSettings = configurationSettings;
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// deleteRow chooses between removing the instance row together with its tasks and only
        /// flagging the core model as deleted; throw; rethrows with the original stack trace after
        /// the files are restored.
        /// </summary>
        public void Delete(EdocContext db, Instance instance, bool deleteRow, bool dryRun)
        {
            var delCtx = new DeletionContext(instance, dryRun, _configurationSettings, _fileSystem);

            try
            {
                delCtx.DeleteCoreModelFile();
                delCtx.DeleteAttachmentFiles();
            }
            catch
            {
                delCtx.RestoreFiles();
                throw;
            }

            try
            {
                // only one exception manifests against the db, 
                // and that is the consequence of another instance already having been deleted due to multi-file attachments.
                UpdateOrDeleteRow(db, instance, deleteRow, dryRun);
            }
            catch
            {
                delCtx.RestoreFiles();
                throw;
            }

            // Reached only after both the file stage and the database stage succeeded.
            delCtx.PermanentlyDeleteFiles();
        }

        /// <summary>
        /// With deleteRow false, the instance is flagged IsCoreModelDeleted with a local timestamp
        /// and any earlier not-deleted reason is cleared. With deleteRow true, the instance and
        /// every task whose RootInstanceId points at it are removed. SaveChanges runs only outside
        /// a dry run, and in a dry run the entity is not modified either.
        /// </summary>
        private static void UpdateOrDeleteRow(EdocContext db, Instance instance, bool deleteRow, bool dryRun)
        {
            if (!deleteRow)
            {
                if (!dryRun)
                {
                    Log.Debug($"{instance.RefId} - instanceRow, setting IsCoreModelDeleted and CoreModelDeletedOn");
                    instance.IsCoreModelDeleted = true;
                    instance.CoreModelDeletedOn = DateTime.Now;

                    instance.NotDeletedReasonCode = null;
                    instance.NotDeletedReasonInfo = null;
                }
                else
                {
                    Log.Debug(
                        $"{instance.RefId} - dryRun - NOT setting instanceRow IsCoreModelDeleted nor CoreModelDeletedOn");
                }
            }
            else
            {
                if (!dryRun)
                {
                    Log.Debug($"{instance.RefId} - marking instance-row for deletion.");

                    // deleting explicitly, although instance might have cascade delete, let's be on the safe side.
                    IQueryable<InstanceTask> tasks =
                        db.InstanceTasks.Where(t => t.RootInstanceId == instance.Id);

                    db.Instances.Remove(instance);
                    if (tasks.Any())
                        db.InstanceTasks.RemoveRange(tasks);
                }
                else
                {
                    Log.Debug($"{instance.RefId} - dryRun - NOT marking instance-row for deletion.");
                }
            }

            if (!dryRun)
            {
                Log.Debug($"{instance.RefId} - Persisting db changes.");
                db.SaveChanges();
            }
            else
            {
                Log.Warn($"{instance.RefId} - DryRun == true, NOT persisting db changes.");
            }
        }

        /// <summary>
        /// Stores the reason as its int code together with free-text detail and saves at once, so
        /// any other pending changes on the same context are written too; it takes no dry-run flag.
        /// </summary>
        public void SetNotDeletedReason(
            DeleteInstancesJob.NotDeletedReason notDeletedReasonCode,
            string notDeletedReasonInfo,
            EdocContext db, Instance instance)
        {
            instance.NotDeletedReasonCode = (int)notDeletedReasonCode;
            instance.NotDeletedReasonInfo = notDeletedReasonInfo;
            db.SaveChanges();
        }
    }
}
