using System.Linq;
using Trace.Common.Transactions.Transcriptions;
using Xunit;
using Pig = UglyToad.PdfPig.PdfDocument;

namespace Trace.Common.Tests
{
    public class TranscriptionTests
    {
        /// <summary>
        /// Two speakers: spk_0 says "Hello there." from 0 s and spk_1 answers "Fine" at 2.5 s.
        /// </summary>
        private const string JobJson = @"{
  ""jobName"": ""call-4711"", ""accountId"": ""1"", ""status"": ""COMPLETED"",
  ""results"": {
    ""transcripts"": [{ ""transcript"": ""Hello there. Fine"" }],
    ""speaker_labels"": { ""speakers"": 2, ""segments"": [
      { ""start_time"": ""0.0"", ""end_time"": ""2.0"", ""speaker_label"": ""spk_0"" },
      { ""start_time"": ""2.5"", ""end_time"": ""3.0"", ""speaker_label"": ""spk_1"" } ] },
    ""items"": [
      { ""start_time"": ""0.0"", ""end_time"": ""1.0"", ""type"": ""pronunciation"", ""alternatives"": [{ ""confidence"": ""0.99"", ""content"": ""Hello"" }] },
      { ""start_time"": ""1.1"", ""end_time"": ""2.0"", ""type"": ""pronunciation"", ""alternatives"": [{ ""confidence"": ""0.25"", ""content"": ""there"" }] },
      { ""type"": ""punctuation"", ""alternatives"": [{ ""confidence"": ""0.0"", ""content"": ""."" }] },
      { ""start_time"": ""2.5"", ""end_time"": ""3.0"", ""type"": ""pronunciation"", ""alternatives"": [{ ""confidence"": ""0.70"", ""content"": ""Fine"" }] } ]
  }
}";

        [Fact]
        public void TranscriptionJsonBecomesProtectedPdf()
        {
            var (pdf, jobName) = new AwsTranscription().ConvertToPdfBytes(JobJson);

            Assert.Equal("call-4711", jobName);
            using (var pig = Pig.Open(pdf))
            {
                var text = string.Join(" ", pig.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
                Assert.Contains("call-4711", text);
                Assert.Contains("Hello", text);
                Assert.Contains("Speaker 1", text);
                Assert.Equal("Transcription: call-4711", pig.Information.Title);
                Assert.True(pig.IsEncrypted);
            }
        }

        [Fact]
        public void SpeakersAndConfidenceShapeTheTranscript()
        {
            var html = new AwsTranscription().ConvertToHtml(JobJson);

            // spk_0's row starts at 0 s; a new row starts when spk_1 begins at 2.5 s (rounded to even: 2 s);
            // low confidence words are marked.
            Assert.Contains(@"<td class=""bold"">00:00:00</td><td style=""white-space:nowrap;"">Speaker 0</td><td>Hello <span class=""redWordItalics"">there</span>.</td>", html);
            Assert.Contains(@"<td class=""bold"">00:00:02</td><td style=""white-space:nowrap;"">Speaker 1</td>", html);
            Assert.Contains(@"<span class=""brownWord"">Fine</span>", html);
            // Punctuation has no confidence: (0.99 + 0.25 + 0.70) / 3.
            Assert.Contains("64.67 %", html);
        }

        [Fact]
        public void UnreadableJsonGivesPlaceholderDocument()
        {
            var (pdf, jobName) = new AwsTranscription().ConvertToPdfBytes("{ not json");

            Assert.Equal("notranscription", jobName);
            using (var pig = Pig.Open(pdf))
            {
                Assert.Contains("Available", pig.GetPage(1).GetWords().Select(w => w.Text));
            }
        }
    }
}
