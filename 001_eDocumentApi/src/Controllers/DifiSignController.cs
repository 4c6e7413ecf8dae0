using System;
using System.Data.Entity.Migrations;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Http.Results;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Api.Core.Handlers;
using eDocument.Integration.DifiSignering;
using eDocument.Model;
using System.IO.Abstractions;

namespace eDocument.Api.Controllers
{
    /// <summary>
    /// Stores sign jobs and signed PDFs under BaseFolder/AttachmentRepository, and sends sign
    /// status back to a viewer by redirect.
    /// </summary>
    public class DifiSignController : ApiController
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DifiSignController).FullName);
        private readonly IConfigurationSettings _configurationSettings;
        private IDbFactory _dbFactory;
        private readonly IFileSystem _fileSystem;

        public DifiSignController(IConfigurationSettings configurationSettings, IDbFactory dbFactory, IFileSystem fileSystem)
        {
            _configurationSettings = configurationSettings;
            _dbFactory = dbFactory;
            _fileSystem = fileSystem;
        }

        [HttpPost]
        [Route("{customerId?}/difiSign/createSignJob")]
        [Route("difiSign/createSignJob")]
        // OBS: Dersom man har signXadesAttachment-setting aktivert på skjemaet/innsendingen, så må man sende med en json-variabel
        // "xadesInfo", som inneholder en list of strings. På denne måten kan man inkludere informasjon i en Xades-fil, som eksempelvis
        // datoer på når vedlegg ble lastet opp i Altinn eller hvilke target-objekter disse hører til. 
        // En signeringsjobb mappes direkte på signeringsjobben hos DIFI
        public IHttpActionResult CreateSignJob(DifiSignJob signJobRow)
        {
            try
            {
                using (var dbContext = _dbFactory.CreateDbContext())
                {
                    // AddOrUpdate matches on the key, so posting a job with an existing id
                    // overwrites that row instead of adding one.
                    dbContext.DifiSignJobs.AddOrUpdate(signJobRow);
                    // The row is saved before any xades file is written, so a failing file write
                    // leaves the job already stored.
                    dbContext.SaveChanges();

                    // Sjekk for ekstra xades-info
                    if (signJobRow.XadesInfo != null && signJobRow.XadesInfo.Length > 0)
                    {
                        // The counter starts at 1 and gives each entry its own file. For example,
                        // two entries write <InstanceId>_xades_<Id>_1 and
                        // <InstanceId>_xades_<Id>_2.
                        var cnt = 1;
                        foreach (var info in signJobRow.XadesInfo)
                        {
                            var fileName = $"{signJobRow.InstanceId}_xades_{signJobRow.Id.ToString()}_{cnt++}";
                            var filePath = $@"{_configurationSettings.BaseFolder}/AttachmentRepository/{fileName}";
                            // Encoding.ASCII writes any non-ASCII character as '?', so only ASCII
                            // text is kept as sent.
                            _fileSystem.File.WriteAllText(filePath, info, Encoding.ASCII);
                        }                        
                    }
                    return Ok(signJobRow);
                }
            }
            catch
            {
                // In theory correct like this, really should be bad request, but we need to know if 404
                // or bad request is returned to determine version fallback
                return NotFound();
            }
        }

        // En signeringsjobb MAPPES direkte på signeringsjobben hos DIFI
        [HttpGet]
        [Route("{customerId?}/difiSign/getSignJobStatus/{refNr}")]
        [Route("difiSign/getSignJobStatus/{refNr}")]
        public DifiSignJob GetSignJobStatus(string refNr)
        {
            DifiSignJob signJobRow;
            using (var dbContext = _dbFactory.CreateDbContext())
            {
                signJobRow = dbContext.DifiSignJobs.SingleOrDefault(j => j.RefId == refNr);
            }            
            
            return signJobRow;
        }

        // Kalles også fra viewer
        [HttpPost]
        [Route("{customerId?}/difiSign/savePDF")]
        [Route("difiSign/savePDF")]
        public IHttpActionResult SavePdf([FromBody]JObject json)
        {
            try
            {
                var jsonObj = JsonConvert.DeserializeObject<JsonObj>(json.ToString());
                // The file name is <InstanceId>_<SignJobId>, the same prefix as the xades files
                // but without the _xades part.
                var filePathName = $@"{_configurationSettings.BaseFolder}/AttachmentRepository/{jsonObj.InstanceId}_{jsonObj.SignJobId}";
                Log.Debug("Signerings PDF parh: " + filePathName);
                using (var stream = _fileSystem.File.Create(filePathName))
                {
                    var inputFile = Convert.FromBase64String(jsonObj.Stream);
                    Stream writeStream = stream;
                    
                    using (var dbContext = _dbFactory.CreateDbContext())
                    {
                        // Single throws unless exactly one job has this id. By this point the
                        // target file has already been created.
                        var difiSignJob = dbContext.DifiSignJobs.Single(i => i.Id == jsonObj.SignJobId);
                       // When the job has an encryption key, the bytes pass through a crypto
                       // stream that wraps the file stream. Otherwise they go straight to the
                       // file.
                       writeStream = !string.IsNullOrEmpty(difiSignJob.EncryptionKey)
                            ? ApiUtilities.GetCryptoStream(stream, jsonObj.InstanceId, difiSignJob.EncryptionKey)
                            : writeStream;
                    }

                    var writer = new BinaryWriter(writeStream);
                    writer.Write(inputFile, 0, inputFile.Length);
                    writer.Flush();
                    (writeStream as CryptoStream)?.FlushFinalBlock();
                    writeStream.Flush();
                }
                return Ok();
            }
            catch (Exception ex)
            {
                Log.Error($"En feil oppstod under lagring av Signerings PDF: { ex.Message}\nStacktrace: { ex.StackTrace}", ex);
                return null;
            }
        }

        // Skal kalles som et "eget skjema" fra viewer for å få status token.
        [HttpGet]
        [Route("{customerId?}/difiSign")]
        [Route("difiSign")]
        public RedirectResult GetSignJob(string status_query_token, string viewerUrl, string eDocId)
        {
            // The viewer is on this host or on an origin that may call the API (as for CORS).
            Uri viewerUri;
            if (!Uri.TryCreate(viewerUrl, UriKind.Absolute, out viewerUri)
                || (viewerUri.Scheme != Uri.UriSchemeHttp && viewerUri.Scheme != Uri.UriSchemeHttps)
                || !(_configurationSettings.IsDebug
                    || _configurationSettings.CorsOrigins.Split(',').Contains(viewerUri.GetLeftPart(UriPartial.Authority))
                    || string.Equals(viewerUri.Host, Request?.RequestUri.Host, StringComparison.OrdinalIgnoreCase)))
                throw new HttpResponseException(HttpStatusCode.BadRequest);

            var getSignJob = ApiUtilities.GetJobStatus(status_query_token, eDocId, DifiSignHandler.OrganizationNumber);
            if (getSignJob.IsSuccess)
                return Redirect(viewerUrl + "?signJobToken=" + status_query_token + "#_edoc_operation=submit");

            return Redirect(viewerUrl + "?difiSignError=" + getSignJob.Message);
        }
    }

    /// <summary>
    /// Body of savePDF. Stream holds the PDF as base64.
    /// </summary>
    public class JsonObj{
        public string Stream {get;set;}
        public Guid SignJobId{get;set;}
        public Guid InstanceId {get;set;}
    }
}
