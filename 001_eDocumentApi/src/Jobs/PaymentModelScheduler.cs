/*
 * Processes payment-model files left in a configured folder. ScheduleJob registers
 * PaymentModelUpdaterJob to fire hourly. Each run lists the folder's top-level files and handles
 * each one separately; a file that throws is logged and skipped. A file is handled only once it is
 * at least two hours old. Its JSON supplies the customer, reference, submit token and instance id,
 * and its file name is the payment id. When the payment check passes, a still-unsubmitted instance
 * is submitted; otherwise the file is deleted.
 */
#region

using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers.Instance;
using eDocument.Core;
using eDocument.Core.Model;
using eDocument.Core.Web;
using eDocument.Integration.Dibs;
using eDocument.Model;
using Newtonsoft.Json.Linq;
using Quartz;
using System.IO.Abstractions;

#endregion

namespace eDocument.Api.Jobs
{
    public class
        PaymentModelScheduler : IApiService
    {
        /// <summary>
        /// Also used by the nested job as PaymentModelScheduler.Log.
        /// </summary>
        private static readonly global::Common.Logging.ILog Log =
            global::Common.Logging.LogManager.GetLogger(typeof(PaymentModelScheduler));

        public void
            ScheduleJob(IScheduler scheduler)
        {
            // Scheduling errors are logged and swallowed, so a failure leaves the payment job
            // unscheduled without stopping the caller.
            try
            {
                Log.Debug($"PaymentModelScheduler start");

                #region reading cron from config

                IJobDetail job = JobBuilder.Create<PaymentModelUpdaterJob>()
                                           .WithIdentity("paymentJob", "paymentJob")
                                           .Build();

                // Quartz cron fields are seconds, minutes, hours, day of month, month and day of
                // week. Second 0, minute 0 and every hour from 0 make the job fire at the top of
                // each hour.
                string
                    cron = "0 0 0/1 ? * *";

                ITrigger trigger = TriggerBuilder.Create()
                                                 .WithIdentity("paymentModelsTrigger", "paymentModelsTrigger")
                                                 .WithCronSchedule(cron)
                                                 .Build();

                scheduler.ScheduleJob(job, trigger);
                Log.Debug($"PaymentModelScheduler end");

                #endregion
            }
            catch (Exception e)
            {
                Log.Error(e.Message, e);
            }
        }

        public class PaymentModelUpdaterJob : IJob
        {
            /// <summary>
            /// Fetched once from the key store when the job is constructed and reused for every
            /// token check during the run.
            /// </summary>
            private readonly RSACryptoServiceProvider
                _privateKey;

            private readonly IConfigurationSettings _configurationSettings;
            private readonly SubmitInstanceHandler _submitInstanceHandler;
            private readonly IDbFactory _dbFactory;
            private readonly IFileSystem _fileSystem;

            public PaymentModelUpdaterJob(IConfigurationSettings configurationSettings, ICoreModelKeyStore coreModelKeyStore, SubmitInstanceHandler submitInstanceHandler, IDbFactory dbFactory, IFileSystem fileSystem)
            {
                _configurationSettings = configurationSettings;
                _submitInstanceHandler = submitInstanceHandler;
                _dbFactory = dbFactory;
                _fileSystem = fileSystem;
                _privateKey = coreModelKeyStore.GetKey();
            }

            /// <summary>
            /// Every top-level file name is treated as a payment id. A failure on one file is
            /// logged and the loop continues, so that file is tried again on later runs until it is
            /// deleted.
            /// </summary>
            public async Task Execute(IJobExecutionContext context)
            {
                PaymentModelScheduler.Log.Debug($"PaymentModel Execute() start");

                var paymentModelFolder = _configurationSettings.PaymentModelFolder;
                var files = _fileSystem.Directory.GetFiles(paymentModelFolder, "*", SearchOption.TopDirectoryOnly);

                foreach (var file in files)
                {
                    try
                    {
                        await ProcessPaymentModel(file).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        PaymentModelScheduler.Log.Error(e.Message, e);
                    }
                }
            }

            private async Task ProcessPaymentModel(string file)
            {
                // IsBelowThreshold(file, 2) is true only for files at least two hours old; younger
                // files are left for a later run.
                if (!IsBelowThreshold(file, 2))
                    return;

                var paymentInfoJson = JObject.Parse(_fileSystem.File.ReadAllText(file));
                var model = paymentInfoJson;
                var customerIdAsText = paymentInfoJson["customerId"].Value<string>();
                // new Guid throws on text that is not a GUID, which leaves the file in place for
                // the next run.
                var customerId = new Guid(customerIdAsText);
                var refId = CoreModel.GetRefIdFromJsonModel(model);
                var submitToken = paymentInfoJson["submitToken"].Value<string>();
                var instanceId = new Guid(paymentInfoJson["instanceId"].Value<string>());
                // The apiUser produced here is the identity that Submit runs as below; the check
                // is made against the current local time.
                CoreModel.VerifySubmitToken(instanceId, model, out ApiUser
                                                apiUser, _privateKey,
                                            submitToken, DateTime.Now);

                // The bare file name, without its directory, is the payment id sent both to the
                // payment check and to Submit.
                var paymentId = _fileSystem.Path.GetFileName(file);

                Customer customer;
                using (var db = _dbFactory.CreateDbContext())
                {
                     // Single throws when the customer id is unknown, which leaves the file for
                     // the next run.
                     customer = db.Customers.Single(c => c.Id == customerId);
                }

                var isPaymentOk = await DibsController.IsPaymentOk(paymentId, customer)
                                                       .ConfigureAwait(false);
                if (isPaymentOk)
                {
                    using (var db = _dbFactory.CreateDbContext())
                    {
                        // IsSubmitted is read as bool?: null when no instance has this RefId,
                        // which falls through to the delete branch just as true does;
                        // SingleOrDefault throws if the RefId is shared.
                        var instanceIsSubmitted = db.Instances
                                                    .SingleOrDefault(i => i.RefId == refId)?.IsSubmitted;

                        if (instanceIsSubmitted == false)
                        {
                            // Not submitted yet; the file is deleted by a later run once the instance is submitted.
                            SubmitInstanceHandler instancesController = _submitInstanceHandler;
                            await instancesController.Submit(customerId.ToString(), apiUser,
                                                              model, false, null, paymentId, null)
                                                     .ConfigureAwait(false);
                        }
                        else
                        {
                            _fileSystem.File.Delete(file);
                            PaymentModelScheduler.Log.Debug($"Deleted {paymentId} from PaymentModel");
                        }
                    }
                }
                else
                {
                    //DIBS refund timeout, deletes paymentModel after 2 hours.
                    _fileSystem.File.Delete(file);
                    PaymentModelScheduler.Log.Debug($"Deleted {paymentId} from PaymentModel");
                }
            }

            /// <summary>
            /// Returns true when the file was created at or before now minus hours, both in local
            /// time. Example: at 14:00 with hours 2 the threshold is 12:00, so a file created at
            /// 11:30 passes and one created at 12:30 does not.
            /// </summary>
            private bool IsBelowThreshold(string filename, int hours)
            {
                var now = DateTime.Now;

                var threshold = now.AddHours(-hours);

                var creationTime = _fileSystem.File.GetCreationTime(filename);
                return creationTime <= threshold;
            }
        }
    }
}
