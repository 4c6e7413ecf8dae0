using System.Collections.Generic;
using System.Linq;
using LandaRen.Core.Configuration.Settings;
using LandaRen.Core.Servers;
using Trace.Clients.Tracker.Records;
using Trace.Clients.Tracker.Records.Models;
using Xunit;

namespace Trace.Clients.Tracker.Tests
{
    /// <summary>
    /// TransactionSplitter.SplitToDocuments checks the whole request before it issues any tracking
    /// number. The test configuration names no database, so a request that passes the checks
    /// fails at its first database call; the log tells the two failures apart.
    /// </summary>
    public class SplitTests
    {
        private static SplitDocumentPatientRequest.Document Document(params int[] pages)
        {
            return new SplitDocumentPatientRequest.Document { Name = "doc", ParsedPages = pages.ToList() };
        }

        private static string SplitAndReadLog(SplitDocumentPatientRequest request)
        {
            LogCapture.Take();
            var splitter = new TransactionSplitter(new Server(), new TrackerConfiguration());
            Assert.False(splitter.SplitToDocuments(request, "jdoe"));
            return string.Join("\n", LogCapture.Take().Where(entry => entry.Contains("TransactionSplitter.SplitToDocuments")));
        }

        [Fact]
        public void EveryDocumentMustListPagesBeforeAnythingIsSplit()
        {
            var request = new SplitDocumentPatientRequest
            {
                TrackingNumber = 1052,
                Documents = new List<SplitDocumentPatientRequest.Document> { Document(1, 2), Document() }
            };
            Assert.Contains("Error validating request parameters", SplitAndReadLog(request));

            request.Documents = new List<SplitDocumentPatientRequest.Document> { Document(1, 2), null };
            Assert.Contains("Error validating request parameters", SplitAndReadLog(request));

            request.Documents = new List<SplitDocumentPatientRequest.Document> { Document(1, 2), Document(3) };
            var log = SplitAndReadLog(request);
            Assert.DoesNotContain("Error validating request parameters", log);
            Assert.Contains("Error splitting transaction to documents", log);
        }
    }
}
