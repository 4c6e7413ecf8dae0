using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Api.Common.Handlers;
using eDocument.Api.Core.Handlers;
using eDocument.Model;
using eDocument.Server.Common;

namespace eDocument.Integration.DifiSignering
{
    /// <summary>
    /// The DIFI signing API (XML over HTTPS with the sender's certificate, at the address of the settings) and the
    /// encryption of the documents a signing job stores.
    /// </summary>
    public static class ApiUtilities
    {
        public const string CompletedSuccessfully = "COMPLETED_SUCCESSFULLY";

        private static readonly ILog Log = LogManager.GetLogger(typeof(ApiUtilities).FullName);

        /// <summary>
        /// A stream that encrypts what is written to it into the given stream: AES with the SHA-256 of the job's key,
        /// the instance id as the initialization vector.
        /// </summary>
        public static CryptoStream GetCryptoStream(Stream stream, Guid instanceId, string key)
        {
            return new CryptoStream(stream, Cipher(instanceId, key).CreateEncryptor(), CryptoStreamMode.Write);
        }

        /// <summary>A stream that reads what <see cref="GetCryptoStream"/> wrote to the given stream, decrypted.</summary>
        public static CryptoStream GetDecryptStream(Stream stream, Guid instanceId, string key)
        {
            return new CryptoStream(stream, Cipher(instanceId, key).CreateDecryptor(), CryptoStreamMode.Read);
        }

        private static Aes Cipher(Guid instanceId, string key)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            aes.IV = instanceId.ToByteArray();
            return aes;
        }

        /// <summary>
        /// Reads the status of the instance's direct signing job from DIFI with the token DIFI gave the user's return,
        /// and keeps it on the job. A success when the job is signed; else the message is the status (or the signer's).
        /// </summary>
        public static Result GetJobStatus(string statusQueryToken, string eDocId, string organizationNumber)
        {
            try
            {
                using IScopedServiceFactory services = ServiceUtil.ServiceFactory.BeginLifetimeScope();
                if (!Guid.TryParse(eDocId, out Guid instanceId))
                    return new Result(HttpStatusCode.BadRequest, "UNKNOWN_JOB");

                using EdocContext db = services.Resolve<IDbFactory>().CreateDbContext();
                DifiSignJob job = db.DifiSignJobs
                    .Where(j => j.InstanceId == instanceId && j.SignatureJobId != null)
                    .OrderByDescending(j => j.SignatureJobId)
                    .FirstOrDefault();
                if (job == null)
                    return new Result(HttpStatusCode.NotFound, "UNKNOWN_JOB");

                XElement status;
                using (HttpClient client = CreateClient(services.Resolve<IConfigurationSettings>()))
                {
                    string path = $"{organizationNumber}/direct/signature-jobs/{job.SignatureJobId}/status?status_query_token={Uri.EscapeDataString(statusQueryToken ?? string.Empty)}";
                    status = GetXml(client, path);
                }
                job.Status = Value(status, "signature-job-status");
                db.SaveChanges();
                if (job.Status == CompletedSuccessfully)
                    return new Result();

                string signerStatus = status.Elements().Where(e => e.Name.LocalName == "status").Select(e => e.Value).FirstOrDefault(s => s != "SIGNED");
                return new Result(HttpStatusCode.Conflict, signerStatus ?? job.Status);
            }
            catch (Exception ex)
            {
                Log.Error($"Status for signing of {eDocId} could not be read: {ex.Message}", ex);
                return new Result(HttpStatusCode.InternalServerError, "ERROR");
            }
        }

        /// <summary>A client of the signing API, with the sender's certificate when one is set.</summary>
        internal static HttpClient CreateClient(IConfigurationSettings settings)
        {
            var handler = new HttpClientHandler();
            string thumbprint = settings.DifiSignCertificateThumbprint;
            if (!string.IsNullOrWhiteSpace(thumbprint))
            {
                using var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadOnly);
                X509Certificate2 certificate = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false).OfType<X509Certificate2>().FirstOrDefault()
                    ?? throw new InvalidOperationException($"Fant ikke sertifikatet {thumbprint}.");
                handler.ClientCertificates.Add(certificate);
            }
            return new HttpClient(handler) { BaseAddress = new Uri(settings.DifiSignUrl) };
        }

        internal static XElement GetXml(HttpClient client, string path)
        {
            using HttpResponseMessage response = client.GetAsync(path).Result;
            response.EnsureSuccessStatusCode();
            return XElement.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>The value of the first child element with the name, in any namespace; null when there is none.</summary>
        internal static string Value(XElement element, string name)
        {
            return element.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
        }
    }

    public class DifiSignHandler
    {
        /// <summary>The organisation number the signing jobs are sent by.</summary>
        public static string OrganizationNumber => ServerConfigurationSettings.Instance?.DifiSignOrganizationNumber;
    }
}
