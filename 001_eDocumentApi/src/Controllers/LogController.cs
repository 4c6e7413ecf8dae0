/*
 * Takes a log entry posted by a client and writes it through the server's logging, using the
 * logger named in the body. The level decides which log method is called. [AllowAnonymous] lets it
 * be called without authentication.
 */
using Common.Logging;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace eDocument.Api.Controllers
{
    public class LogController : ApiController
    {
        [AllowAnonymous]
        [HttpPost]
        [Route("{customerId}/log/writelog")]
        public HttpResponseMessage WriteLog([FromBody] LogBody logBody)
        {
            var log = LogManager.GetLogger(logBody.Logger);
            // Trimming and upper-casing with the invariant culture makes " warn", "Warn" and
            // "WARN" all match the same case.
            var level = logBody.Level.Trim().ToUpperInvariant();
            // There is no default case, so a level such as "TRACE" writes nothing, yet 200 is
            // still returned.
            switch (level)
            {
                case "INFO":
                    log.Info(logBody.Message);
                    break;
                case "DEBUG":
                    log.Debug(logBody.Message);
                    break;
                case "WARN":
                    log.Warn(logBody.Message);
                    break;
                case "ERROR":
                    // The stack trace is appended only when it has non-whitespace text.
                    if (!string.IsNullOrWhiteSpace(logBody.ExceptionStacktrace))
                        log.Error(
                            logBody.Message + "\nStackTrace: " + logBody.ExceptionStacktrace);
                    else
                        log.Error(logBody.Message);
                    break;
                case "FATAL":
                    if (!string.IsNullOrWhiteSpace(logBody.ExceptionStacktrace))
                        log.Fatal(logBody.Message + "\nStackTrace: " + logBody.ExceptionStacktrace);
                    else
                        log.Fatal(logBody.Message);
                    break;
            }
            return Request.CreateResponse(HttpStatusCode.OK, "Log written to server");
        }
    }
    public class LogBody
    {
        /// <summary>
        /// Passed to LogManager.GetLogger to choose the logger by name.
        /// </summary>
        public string Logger { get; set; }
        public string Level { get; set; }
        public string Message { get; set; }
        public string ExceptionStacktrace { get; set; }
    }
}
