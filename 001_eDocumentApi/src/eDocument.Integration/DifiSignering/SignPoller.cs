using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Linq;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Model;
using Quartz;

namespace eDocument.Integration.DifiSignering
{
    /// <summary>
    /// Polls DIFI for the status changes of the portal signing jobs of the organisations entitled to signing: each
    /// change is kept on its job, the signed document of a completed job is stored with the job's attachments, and
    /// the change is confirmed.
    /// </summary>
    public class SignPoller : IJob
    {
        /// <summary>The organisations whose signing jobs are polled.</summary>
        public interface ICustomerRepository
        {
            IEnumerable<string> GetOrgs();
        }

        /// <summary>DIFI answers one change per request; at most this many are read per organisation and run.</summary>
        private const int MaxChangesPerOrganization = 100;

        private static readonly ILog Log = LogManager.GetLogger(typeof(SignPoller).FullName);
        private readonly ICustomerRepository _customerRepository;
        private readonly IDbFactory _dbFactory;
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IFileSystem _fileSystem;

        public SignPoller(ICustomerRepository customerRepository, IDbFactory dbFactory, IConfigurationSettings configurationSettings, IFileSystem fileSystem)
        {
            _customerRepository = customerRepository;
            _dbFactory = dbFactory;
            _configurationSettings = configurationSettings;
            _fileSystem = fileSystem;
        }

        public Task Execute(IJobExecutionContext context)
        {
            if (string.IsNullOrWhiteSpace(_configurationSettings.DifiSignUrl))
                return Task.CompletedTask;

            foreach (string org in _customerRepository.GetOrgs().Where(o => !string.IsNullOrWhiteSpace(o)).Distinct())
            {
                try
                {
                    PollOrganization(org);
                }
                catch (Exception ex)
                {
                    Log.Error($"Polling of the signing jobs of {org} failed: {ex.Message}", ex);
                }
            }
            return Task.CompletedTask;
        }

        private void PollOrganization(string org)
        {
            using HttpClient client = ApiUtilities.CreateClient(_configurationSettings);
            for (int i = 0; i < MaxChangesPerOrganization; i++)
            {
                XElement change;
                using (HttpResponseMessage response = client.GetAsync($"{org}/portal/signature-jobs").Result)
                {
                    if (response.StatusCode == HttpStatusCode.NoContent)
                        return;
                    response.EnsureSuccessStatusCode();
                    change = XElement.Parse(response.Content.ReadAsStringAsync().Result);
                }

                long signatureJobId = long.Parse(ApiUtilities.Value(change, "signature-job-id"));
                string status = ApiUtilities.Value(change, "signature-job-status");
                using (EdocContext db = _dbFactory.CreateDbContext())
                {
                    DifiSignJob job = db.DifiSignJobs.SingleOrDefault(j => j.SignatureJobId == signatureJobId);
                    if (job == null)
                    {
                        Log.Warn($"Signing job {signatureJobId} of {org} is not known here; status {status}.");
                    }
                    else
                    {
                        string padesUrl = ApiUtilities.Value(change, "pades-url");
                        if (status == ApiUtilities.CompletedSuccessfully && padesUrl != null)
                            SaveSignedDocument(job, client.GetByteArrayAsync(padesUrl).Result);
                        job.Status = status;
                        db.SaveChanges();
                    }
                }

                string confirmationUrl = ApiUtilities.Value(change, "confirmation-url");
                if (confirmationUrl != null)
                    client.PostAsync(confirmationUrl, new StringContent(string.Empty)).Result.EnsureSuccessStatusCode();
            }
        }

        /// <summary>Stored as the viewer's savePDF stores it: beside the instance's attachments, encrypted when the job has a key.</summary>
        private void SaveSignedDocument(DifiSignJob job, byte[] document)
        {
            var path = $@"{_configurationSettings.BaseFolder}/AttachmentRepository/{job.InstanceId}_{job.Id}";
            using Stream file = _fileSystem.File.Create(path);
            Stream target = !string.IsNullOrEmpty(job.EncryptionKey) ? ApiUtilities.GetCryptoStream(file, job.InstanceId, job.EncryptionKey) : file;
            target.Write(document, 0, document.Length);
            (target as CryptoStream)?.FlushFinalBlock();
            Log.Debug($"Signed document of job {job.SignatureJobId} stored at {path}.");
        }
    }

    public static class PortalSignScheduler
    {
        public static void ScheduleJob(IScheduler scheduler)
        {
            IJobDetail job = JobBuilder.Create<SignPoller>()
                                       .WithIdentity(nameof(SignPoller), nameof(SignPoller))
                                       .Build();

            // Every five minutes.
            ITrigger trigger = TriggerBuilder.Create()
                                             .WithIdentity(nameof(PortalSignScheduler), nameof(PortalSignScheduler))
                                             .WithCronSchedule("0 0/5 * * * ?")
                                             .Build();

            scheduler.ScheduleJob(job, trigger);
        }
    }
}
