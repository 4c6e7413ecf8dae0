using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace eDocument.Tests
{
    /// <summary>
    /// Stands in for the DIFI signing API on 127.0.0.1: the status of direct jobs for their status query token, the
    /// queue of status changes of the portal jobs of an organisation, their signed documents and confirmations.
    /// </summary>
    public sealed class DifiStandIn : IDisposable
    {
        public const string Broker = "910000001";
        private const string Schema = "http://signering.posten.no/schema/v1";

        private readonly HttpStandIn _server;

        public DifiStandIn()
        {
            _server = new HttpStandIn(Answer);
        }

        public string Url => _server.Url;

        /// <summary>Direct jobs: (job id, status query token) → job status and the signer's status.</summary>
        public ConcurrentDictionary<(long, string), (string Job, string Signer)> DirectJobs { get; } = new ConcurrentDictionary<(long, string), (string, string)>();

        /// <summary>Portal jobs per organisation: the changes not yet polled (job id, status).</summary>
        public ConcurrentDictionary<string, ConcurrentQueue<(long, string)>> PortalChanges { get; } = new ConcurrentDictionary<string, ConcurrentQueue<(long, string)>>();

        public ConcurrentBag<long> Confirmed { get; } = new ConcurrentBag<long>();

        public static byte[] SignedDocument(long jobId) => Encoding.ASCII.GetBytes($"%PDF-1.4 signed job {jobId}\n%%EOF\n");

        public void Dispose()
        {
            _server.Dispose();
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            HttpListenerResponse response = context.Response;
            Match match;
            byte[] body = null;
            string type = "application/xml";
            if ((match = Regex.Match(path, @"^/api/(\d+)/direct/signature-jobs/(\d+)/status$")).Success && match.Groups[1].Value == Broker
                && DirectJobs.TryGetValue((long.Parse(match.Groups[2].Value), context.Request.QueryString["status_query_token"]), out var status))
            {
                body = Xml("direct-signature-job-status-response", match.Groups[2].Value, status.Job,
                           $"<status signer=\"01013300001\" since=\"{DateTime.UtcNow:s}Z\">{status.Signer}</status>");
            }
            else if ((match = Regex.Match(path, @"^/api/(\d+)/portal/signature-jobs$")).Success)
            {
                if (!PortalChanges.TryGetValue(match.Groups[1].Value, out var queue) || !queue.TryDequeue(out var change))
                    response.StatusCode = (int)HttpStatusCode.NoContent;
                else
                    body = Xml("portal-signature-job-status-change-response", change.Item1.ToString(), change.Item2,
                               $"<pades-url>{Url}api/pades/{change.Item1}</pades-url><confirmation-url>{Url}api/confirm/{change.Item1}</confirmation-url>");
            }
            else if ((match = Regex.Match(path, @"^/api/pades/(\d+)$")).Success)
            {
                body = SignedDocument(long.Parse(match.Groups[1].Value));
                type = "application/pdf";
            }
            else if ((match = Regex.Match(path, @"^/api/confirm/(\d+)$")).Success && context.Request.HttpMethod == "POST")
            {
                Confirmed.Add(long.Parse(match.Groups[1].Value));
            }
            else
            {
                response.StatusCode = (int)HttpStatusCode.NotFound;
            }

            if (body != null)
            {
                response.ContentType = type;
                response.OutputStream.Write(body, 0, body.Length);
            }
            response.Close();
        }

        private static byte[] Xml(string element, string jobId, string status, string more)
        {
            return Encoding.UTF8.GetBytes($"<?xml version=\"1.0\" encoding=\"UTF-8\"?><{element} xmlns=\"{Schema}\"><signature-job-id>{jobId}</signature-job-id>" +
                                          $"<signature-job-status>{status}</signature-job-status>{more}</{element}>");
        }
    }
}
