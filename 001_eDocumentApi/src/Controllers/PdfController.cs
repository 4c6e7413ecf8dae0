/*
 * Serves a customer's PDF form templates to app-authenticated callers. Each action takes the
 * current customer from AppAuthenticateAttribute and looks up the template record by name within
 * that customer. The file is then read from the configured template folder, under the record's
 * numeric id, and wrapped in Pdf. Depending on the action, the template is filled from a JSON
 * body, described as JSON, listed as plain-text field names, or passed through FillWithFieldNames.
 * Filled documents are written into an in-memory stream and returned as attachments. Each action
 * creates its own database context and disposes it before returning.
 */
using eDocument.Api.Common;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;
using eDocument.Core.ResponseGen.AcroPdf;
using eDocument.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO.Abstractions;

namespace eDocument.Api.Controllers
{
    public class PdfController : ApiController
    {
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IDbFactory _dbFactory;
        /// <summary>
        /// File access goes through System.IO.Abstractions, so a substitute file system can be
        /// injected in place of the real disk.
        /// </summary>
        private readonly IFileSystem _fileSystem;

        public PdfController(IConfigurationSettings configurationSettings, IDbFactory dbFactory, IFileSystem fileSystem)
        {
            _configurationSettings = configurationSettings;
            _dbFactory = dbFactory;
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Fills the stored template with the posted JSON. The flatten flag comes from the query
        /// string and defaults to false. Any fill errors come back as a 400 response with a JSON
        /// list; otherwise the filled PDF bytes are returned.
        /// </summary>
        [AcceptVerbs("POST")]
        [Route("{customerUsername}/app/pdf/{pdfFormId}")]
        [AppAuthenticate("Pdf")]
        public HttpResponseMessage GetPdf([FromBody] JObject formData, string customerUsername, string pdfFormId, bool flatten = false)
        {
            using (var dbContext = _dbFactory.CreateDbContext())
            {
                // The customer comes from the authentication attribute, not from the route. In
                // this action, customerUsername appears only in the 403 message text.
                var customer = AppAuthenticateAttribute.GetCustomer();

                // SingleOrDefault returns null when no record of that name belongs to the
                // customer, which leads to 404. It throws if more than one record matches.
                var pdfForm = dbContext.PdfTemplates.SingleOrDefault(p => p.Name == pdfFormId && p.CustomerId == customer.Id);

                if (pdfForm == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "PDF " + pdfFormId + " does not exist.");
                }

                if (pdfForm.CustomerId != customer.Id)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.Forbidden, "Customer with username " + customerUsername + " does not have access to PDF " + pdfFormId + ".");
                }

                // The path is plain string concatenation, so PdfTemplateFolder must end with a
                // directory separator. For example, folder "C:\pdf\" and id 42 give "C:\pdf\42".
                var path = _configurationSettings.PdfTemplateFolder + pdfForm.Id.ToString();

                if (!_fileSystem.File.Exists(path))
                {
                    // A missing file raises a general exception instead of returning an error
                    // response.
                    throw new Exception($"Unable to find file for PDF {pdfForm.Id}");
                }

                // The three usings are disposed in reverse order: the Pdf wrapper first, then the
                // output buffer, then the input file stream.
                using (var existingStream = _fileSystem.File.OpenRead(path))
                using (var outputStream = new MemoryStream())
                using (var formPdf = new Pdf(existingStream, flatten, outputStream))
                {
                    // ToArray runs the whole fill at once. The errors can then be checked and
                    // serialized after Close without enumerating Fill again.
                    var fillErrors = formPdf.Fill(formData).ToArray();

                    // The output buffer is read only after Close, so the returned bytes are taken
                    // from the closed document.
                    formPdf.Close();

                    // When any field fails, the filled bytes are discarded. The caller gets an
                    // indented JSON array of the errors with status 400.
                    if (fillErrors.Any())
                    {
                        var fillErrorsResponse = new HttpResponseMessage(HttpStatusCode.BadRequest);

                        fillErrorsResponse.Content = new StringContent(JsonConvert.SerializeObject(fillErrors, Formatting.Indented));
                        fillErrorsResponse.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                        return fillErrorsResponse;
                    }

                    var pdfResponse = new HttpResponseMessage(HttpStatusCode.OK);

                    pdfResponse.Content = new ByteArrayContent(outputStream.ToArray());

                    pdfResponse.Content.Headers.ContentType = new MediaTypeHeaderValue(GetContentType(Request));
                    // A new GUID is added to each file name, for example "invoice-<guid>.pdf", so
                    // repeated downloads of one form get different names.
                    pdfResponse.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                    {
                        FileName = $"{pdfFormId}-{Guid.NewGuid()}.pdf"
                    };

                    return pdfResponse;
                }
            }
        }

        /// <summary>
        /// Callers whose User-Agent starts with "postmanruntime", in any letter case, get
        /// application/pdf. Every other caller, including one with no User-Agent, gets
        /// application/octet-stream.
        /// </summary>
        private static string GetContentType(HttpRequestMessage request)
        {
            var userAgent = request.Headers.UserAgent.ToString();

            var isPostman = userAgent.ToLowerInvariant().StartsWith("PostmanRuntime".ToLowerInvariant());

            if (isPostman)
                return "application/pdf";

            return "application/octet-stream";
        }

        /// <summary>
        /// Lists the customer's templates as a JSON array sorted by Name. Each entry's "Id" holds
        /// the record's trimmed Name and its "Name" holds the trimmed Comment. A null Comment stays
        /// null, and a customer with no templates gets an empty array.
        /// </summary>
        [AcceptVerbs("GET")]
        [Route("{customerUsername}/app/pdf")]
        [AppAuthenticate("Pdf")]
        public HttpResponseMessage ListPdf(string customerUsername)
        {
            using (var dbContext = _dbFactory.CreateDbContext())
            {
                var customer = AppAuthenticateAttribute.GetCustomer();

                var pdfDocuments = dbContext.PdfTemplates.Where(p => p.CustomerId == customer.Id).OrderBy(p => p.Name);

                var pdfDocumentsJson = new JArray();

                // The query runs during this loop, while dbContext is still open; it must not be
                // moved outside the using block.
                foreach (var pdfDocument in pdfDocuments)
                {
                    pdfDocumentsJson.Add(
                        new JObject(
                        new JProperty("Id", pdfDocument.Name?.Trim()),
                        new JProperty("Name", pdfDocument.Comment?.Trim())
                    ));
                }

                var response = new HttpResponseMessage(HttpStatusCode.OK);

                response.Content = new StringContent(pdfDocumentsJson.ToString(Formatting.Indented));
                response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                return response;
            }
        }

        /// <summary>
        /// Performs the same lookup and file checks as GetPdf, but only describes the template. The
        /// Pdf wrapper's ToJson output is returned as indented JSON, and nothing is written back to
        /// the caller as a PDF.
        /// </summary>
        [AcceptVerbs("GET")]
        [Route("{customerUsername}/app/pdf/{pdfFormId}")]
        [AppAuthenticate("Pdf")]
        public HttpResponseMessage GetPdfTemplate(string customerUsername, string pdfFormId, bool flatten = false)
        {
            using (var dbContext = _dbFactory.CreateDbContext())
            {
                var customer = AppAuthenticateAttribute.GetCustomer();

                var pdfForm = dbContext.PdfTemplates.SingleOrDefault(p => p.Name == pdfFormId && p.CustomerId == customer.Id);

                if (pdfForm == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "PDF " + pdfFormId + " does not exist.");
                }

                if (pdfForm.CustomerId != customer.Id)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.Forbidden, "Customer with username " + customerUsername + " does not have access to PDF " + pdfFormId + ".");
                }

                var path = _configurationSettings.PdfTemplateFolder + pdfForm.Id.ToString();

                if (!_fileSystem.File.Exists(path))
                {
                    throw new Exception($"Unable to find file for PDF {pdfForm.Id}");
                }

                using (var existingStream = _fileSystem.File.OpenRead(path))
                using (var outputStream = new MemoryStream())
                using (var formPdf = new Pdf(existingStream, flatten, outputStream))
                {
                    var pdfFieldsJson = formPdf.ToJson();

                    var pdfFieldsResponse = new HttpResponseMessage(HttpStatusCode.OK);
                    pdfFieldsResponse.Content = new StringContent(pdfFieldsJson.ToString(Formatting.Indented));
                    pdfFieldsResponse.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    return pdfFieldsResponse;
                }
            }
        }

        [AcceptVerbs("GET")]
        [Route("{customerUsername}/app/pdf/{pdfFormId}/fieldNames")]
        [AppAuthenticate("Pdf")]
        public HttpResponseMessage GetFieldNames(string customerUsername, string pdfFormId)
        {
            // Lookup failures here surface as general exceptions from GetPdfInputStream, not as
            // 404 or 403 responses. The Pdf is opened without flattening and with no output
            // stream, so it is only read.
            using (var existingStream = GetPdfInputStream(customerUsername, pdfFormId))
            using (var formPdf = new Pdf(existingStream, false, null))
            {
                var sb = new StringBuilder();

                // The fields are materialized once so the two sorted listings below do not read
                // the document twice.
                var pdfFields = formPdf.GetFields().ToArray();
                
                var sortedPdfFieldsOnFullName = pdfFields.OrderBy(field => field.FullName);

                // The plain-text body has two sections, full names and then short Ids, each sorted
                // with the default string ordering.
                sb.AppendLine("==== FULL NAMES ====");
                foreach (var field in sortedPdfFieldsOnFullName)
                {
                    sb.AppendLine(field.FullName);
                }

                var sortedPdfFieldsOnShortName = pdfFields.OrderBy(field => field.Id);

                // The leading "\n\n" plus AppendLine's own newline leave blank lines between the
                // sections.
                sb.AppendLine("\n\n==== SHORT NAMES ====");
                foreach (var field in sortedPdfFieldsOnShortName)
                {
                    sb.AppendLine(field.Id);
                }

                var pdfFieldsResponse = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent(sb.ToString())
                };

                pdfFieldsResponse.Content.Headers.ContentType = new MediaTypeHeaderValue("text/plain");
                return pdfFieldsResponse;
            }
        }

        /// <summary>
        /// Runs the same customer-scoped lookup and file check as the actions, but throws on any
        /// failure. The database context is disposed before returning, while the opened file stream
        /// is handed to the caller, who must dispose it.
        /// </summary>
        private Stream GetPdfInputStream(string customerUsername, string pdfFormId)
        {
            using (var dbContext = _dbFactory.CreateDbContext())
            {
                var customer = AppAuthenticateAttribute.GetCustomer();

                var pdfForm = dbContext.PdfTemplates.SingleOrDefault(p => p.Name == pdfFormId && p.CustomerId == customer.Id);

                if (pdfForm == null)
                    throw new Exception("PDF " + pdfFormId + " does not exist.");
                if (pdfForm.CustomerId != customer.Id)
                    throw new Exception("Customer with username " + customerUsername + " does not have access to PDF " + pdfFormId + ".");

                var path = _configurationSettings.PdfTemplateFolder + pdfForm.Id.ToString();

                if (!_fileSystem.File.Exists(path))
                {
                    throw new Exception($"Unable to find file for PDF {pdfForm.Id}");
                }

                return _fileSystem.File.OpenRead(path);
            }
        }

        /// <summary>
        /// Calls FillWithFieldNames on the template and returns the result as an attachment, with
        /// the same content-type and file-name rules as GetPdf. This path collects no fill errors,
        /// so there is no 400 response here.
        /// </summary>
        [AcceptVerbs("GET")]
        [Route("{customerUsername}/app/pdf/{pdfFormId}")]
        [AppAuthenticate("Pdf")]
        public HttpResponseMessage GetPdfTemplateWithNamesFilledOut(string customerUsername, string pdfFormId, bool fill, bool flatten = false)
        {
            using (var dbContext = _dbFactory.CreateDbContext())
            {
                var customer = AppAuthenticateAttribute.GetCustomer();

                var pdfForm = dbContext.PdfTemplates.SingleOrDefault(p => p.Name == pdfFormId && p.CustomerId == customer.Id);

                if (pdfForm == null)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.NotFound, "PDF " + pdfFormId + " does not exist.");
                }

                if (pdfForm.CustomerId != customer.Id)
                {
                    return Request.CreateErrorResponse(HttpStatusCode.Forbidden, "Customer with username " + customerUsername + " does not have access to PDF " + pdfFormId + ".");
                }

                var path = _configurationSettings.PdfTemplateFolder + pdfForm.Id.ToString();

                if (!_fileSystem.File.Exists(path))
                {
                    throw new Exception($"Unable to find file for PDF {pdfForm.Id}");
                }

                using (var existingStream = _fileSystem.File.OpenRead(path))
                using (var outputStream = new MemoryStream())
                using (var formPdf = new Pdf(existingStream, flatten, outputStream))
                {
                    // As in GetPdf, Close runs before outputStream is read, so the response holds
                    // the closed document.
                    formPdf.FillWithFieldNames();

                    formPdf.Close();

                    var httpResponseMessage = new HttpResponseMessage(HttpStatusCode.OK);

                    httpResponseMessage.Content = new ByteArrayContent(outputStream.ToArray());

                    httpResponseMessage.Content.Headers.ContentType = new MediaTypeHeaderValue(GetContentType(Request));
                    httpResponseMessage.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                    {
                        FileName = $"{pdfFormId}-{Guid.NewGuid()}.pdf"
                    };

                    return httpResponseMessage;
                }
            }
        }
    }
}
