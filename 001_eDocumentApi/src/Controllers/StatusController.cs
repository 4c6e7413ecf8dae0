/*
 * Builds the health report for a GET on "status" as one JSON object holding the executing
 * assembly's informational version, a startup-failure marker, a database probe and a sorted list
 * of referenced assemblies. Each private check writes its own property into the shared JObject and
 * returns true when it fails. GetStatus ORs these flags and answers 500 if any is set, otherwise
 * 200, and sends the JSON body either way.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;
using Autofac.Integration.WebApi;
using Common.Logging;
using eDocument.Api.Node.MessageHandlers;
using eDocument.Core.Web;
using eDocument.Model;
using Newtonsoft.Json.Linq;
using eDocument.Api.Filters;

namespace eDocument.Api.Controllers
{
    public class StatusController : ApiController
    {
        private readonly IDbFactory _dbFactory;
        private readonly IAssembliesProvider _assembliesProvider;
        private static readonly ILog Log = LogManager.GetLogger(typeof(StatusController).FullName);

        public StatusController(IDbFactory dbFactory, IAssembliesProvider assembliesProvider)
        {
            _dbFactory = dbFactory;
            _assembliesProvider = assembliesProvider;
        }

        /// <summary>
        /// Get status for systems and dependencies
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("status")]
        [CacheControl(false)]
        public HttpResponseMessage GetStatus()
        {
            var json = new JObject();
            // When the assembly carries no informational version attribute, "NOT FOUND" is written
            // instead, and the status code is not affected.
            var assemblyInfoAttribute = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            if (assemblyInfoAttribute != null)
            {
                json.Add(new JProperty("version", assemblyInfoAttribute.InformationalVersion));
            }
            else
            {
                json.Add(new JProperty("version", "NOT FOUND"));
            }

            var startupException = StartupException(json);
            // Each check is called on the left of || so that it always runs; with the operands the
            // other way round, an earlier failure would short-circuit and skip the later checks.
            startupException =  DbInfo(json) || startupException;
            startupException = AssembliesInfo(json) || startupException;

            return Request.CreateResponse((HttpStatusCode)(startupException ? 500 : 200), json);
        }



        private bool StartupException(JObject json)
        {
            var hasError = false;

            if (Startup.StartupException != null)
            {
                // Only the presence of a startup exception is reported, since the message and
                // stack trace fields are written as null.
                json.Add(new JProperty("startupException", new JObject(new JProperty("message", null), new JProperty("stackTrace", null))));
                hasError = true;
            }
            return hasError;
        }

        private bool AssembliesInfo(JObject json)
        {
            var hasError = false;
            try
            {
                var assemblies = _assembliesProvider.GetReferencedAssemblies();

                var jEdocumentAssemblies = new JArray();
                var jOtherAssemblies = new JArray();

                // The two arrays are attached to the JSON first and filled in place afterwards.
                json.Add(new JProperty("assemblies", new JObject(new[]{new JProperty("eDocument", jEdocumentAssemblies),new JProperty("other", jOtherAssemblies)})));

                var orderedAssemblies = assemblies.OrderBy(a => a.FullName);
                // Assemblies are split by a case-sensitive "eDocument" prefix on the full name.
                // For example, "eDocument.Core, Version=..." lands in the first list. Both lists
                // keep the FullName ordering.
                var eDocumentAssemblies = orderedAssemblies.Where(a => a.FullName.StartsWith("eDocument"));
                var otherAssemblies = orderedAssemblies.Where(a => !a.FullName.StartsWith("eDocument"));

                foreach (var assembly in eDocumentAssemblies)
                {
                    var eDocInfo = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
                    // An entry reads "Name InformationalVersion" when the attribute exists,
                    // otherwise it is the full assembly name.
                    if (eDocInfo != null)
                        jEdocumentAssemblies.Add(assembly.GetName().Name + " " + eDocInfo.InformationalVersion);
                    else
                        jEdocumentAssemblies.Add(assembly.FullName);
                }
                foreach (var assembly in otherAssemblies)
                {
                    jOtherAssemblies.Add(assembly.FullName);
                }
            }
            catch (Exception e)
            {
                json.Add(new JProperty("assemblies", e.Message));
                hasError = true;
                Log.Error("Failed to log assembly versions: " + e.Message, e);
            }

            return hasError;
        }

        private bool DbInfo(JObject json)
        {
            var hasError = false;

            try
            {
                using (var db = _dbFactory.CreateDbContext())
                {
                    // Any() forces a real query, so a connection or schema failure surfaces as an
                    // exception. The result itself is unused, and the exception message becomes
                    // the "db" value.
                    var any = db.Customers.Any();

                    json.Add(new JProperty("db", "OK"));
                }
            }
            catch (Exception e)
            {
                json.Add(new JProperty("db", e.Message));
                hasError = true;
            }

            return hasError;
        }
    }
}
