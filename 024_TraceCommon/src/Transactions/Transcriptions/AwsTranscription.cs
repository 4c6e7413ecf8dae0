/*
 * Turns transcription-job JSON into an HTML report and optionally into a PDF. ConvertToHtml and
 * ConvertToPdf both deserialize the JSON into AmazonTranscription and hand it to
 * ProcessTranscription, which joins a fixed style sheet, a job-statistics header and a
 * START/SPEAKER/TRANSCRIPTION table whose words are colored by recognition confidence.
 * ConvertToPdf renders that HTML across as many pages as needed, and ConvertToPdfBytes adds
 * document metadata and print-only permissions before saving to a byte array. Parse or render
 * failures are logged and turned into fallbacks: a null document, a fixed error page, or a "No
 * Transaction Available" PDF, so callers get a result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using WebAlvetor.ABCpdf12;
using Newtonsoft.Json;
using System.Linq;
using System.Text;
using Trace.Common.Transactions.Transcriptions.Models;
using LandaRen.Core;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions.Transcriptions
{
    public class AwsTranscription
    {
        /// <summary>
        /// Returns the rendered document with the job name taken from the JSON; on any failure the
        /// tuple is (null, empty string), which ConvertToPdfBytes checks for.
        /// </summary>
        public (Doc pdf, String jobName) ConvertToPdf(String jsonJob)
        {
			try
			{
			    var transResult = JsonConvert.DeserializeObject<AmazonTranscription>(jsonJob);
                var html = this.ProcessTranscription(transResult);

				// The job name is read from the deserialized object, so a JSON value of "null"
				// fails inside ProcessTranscription and lands in the catch instead of returning.
				return (this.BuildPdfFromHtml(html), transResult.jobName);
			}
			catch (Exception ex)
			{
				Log.LogException(ApplicationEnum.TranscriptionServer, "AwsTranscription.ConvertToPdf", "Problem parsing json data passed in", ex, TraceEventType.Error);
				return (null, string.Empty);
			}

       }

        /// <summary>
        /// Renders HTML that may exceed one page by chaining: the first page takes what fits, and
        /// each further page continues from the previous chain element until nothing remains.
        /// </summary>
        private Doc BuildPdfFromHtml(string html)
        {
			Doc theDoc = new Doc();
			// Shrinks the drawing rectangle before rendering, and every chained page reuses that
			// rectangle, so all pages get the same margins.
			theDoc.Rect.Inset(5, 60);

			int theID = theDoc.AddImageHtml(html);

			// Chainable stays true while HTML content is left over; each pass adds a page, makes
			// it current and draws the next portion, so a three-page report runs the body twice.
			while (true)
			{
				if (theDoc.Chainable(theID) == false)
					break;

				theDoc.Page = theDoc.AddPage();
				theID = theDoc.AddImageToChain(theID);
			}

			// Flatten pages
			for (int i = 1; i <= theDoc.PageCount; i++)
			{
				// Page numbers in the document start at 1, so this loop visits every page,
				// including the first one made by AddImageHtml.
				theDoc.PageNumber = i;

				theDoc.Flatten();
			}

            return theDoc;
        }

        /// <summary>
        /// Produces only the HTML; on a parse or build failure the caller gets a fixed error page
        /// rather than null, so the result can always be displayed.
        /// </summary>
        public String ConvertToHtml(String jsonJob)
        {
            try
            {
                var transResult = JsonConvert.DeserializeObject<AmazonTranscription>(jsonJob);
                return this.ProcessTranscription(transResult);
            }
            catch (Exception ex)
            {
                Log.LogException(ApplicationEnum.TranscriptionServer, "AwsTranscription.ConvertToHtml", "Problem parsing json data passed in", ex, TraceEventType.Error);
                return "<html><head><title></title></head><body>An error occurred processing the transcription request.</body></html>";
            }
        }

		/// <summary>
		/// The PDF path callers use: it guarantees a document even when conversion fails, stamps
		/// title, subject and creation date with the job name, locks editing, and returns the saved
		/// bytes with the name used.
		/// </summary>
		public (byte[],string) ConvertToPdfBytes(String transcriptionJobResultsJson)
		{
			var transcriptionPdf = this.ConvertToPdf(transcriptionJobResultsJson);

            Doc fax;
            string jobName = transcriptionPdf.jobName;
            // A null document means ConvertToPdf hit an exception, so a one-page notice is built
            // instead and the job name becomes "notranscription" for both metadata and the
            // returned name.
            if (transcriptionPdf.pdf == null)
            {
                fax = new Doc();
                fax.AddTextStyled("<br/><br/><br/><br/><br/><h1>No Transaction Available</h1><p>Due to an unexpected error, there is no transcription available.</p>");
                jobName = "notranscription";
            }
            else
            {
                fax = transcriptionPdf.pdf;
            }

			// Creates an empty dictionary object and points the document's Info reference at it,
			// so the title, author and other fields below are stored in that new dictionary.
			var paramsInfo = fax.AddObject("<< >>");
			fax.SetInfo(-1, "/Info:Ref", paramsInfo.ToString());
			fax.SetInfo(paramsInfo, "/Title:Text", "Transcription: " + jobName);
			fax.SetInfo(paramsInfo, "/Author:Text", "Fentelix Medical");
            fax.SetInfo(paramsInfo, "/Subject:Text", "Fentelix Transcription: " + jobName);
            fax.SetInfo(paramsInfo, "/Creator:Text", "Fentelix Medical");
            fax.SetInfo(paramsInfo, "/Producer:Text", "Fentelix");
            // The date is written in the PDF "D:yyyyMMdd" form from today's local date, with no
            // time part.
            fax.SetInfo(paramsInfo, "/CreationDate:Text", String.Format("D:{0}", DateTime.Today.ToString("yyyyMMdd")));

			// Only printing stays allowed; changing, copying, editing and extracting are all
			// turned off before saving.
			fax.Encryption.CanChange = false;
			fax.Encryption.CanCopy = false;
			fax.Encryption.CanEdit = false;
			fax.Encryption.CanExtract = false;
			fax.Encryption.CanPrint = true;
			fax.Encryption.Type = 2;
			fax.Encryption.OwnerPassword = "OWNER_PASSWORD_PLACEHOLDER";
			//save pdf
			using (fax)
			{
				// Disposing the Doc when this block ends means the document cannot be reused after
				// the bytes are returned.
				using (var mStream = new MemoryStream())
				{
					fax.Save(mStream);
					mStream.Seek(0, SeekOrigin.Begin);
					// The position is rewound before GetBuffer, which hands back the stream's
					// underlying array rather than a trimmed copy.
					return (mStream.GetBuffer(), jobName);
				}
			}
		}

        /// <summary>
        /// Builds the report header block: job name, the time of rendering (DateTime.Now, not the
        /// job's date), audio duration, whether speakers were separated, and the average word
        /// confidence, all computed by the local functions below.
        /// </summary>
        public string GetTranscriptionJobStats(AmazonTranscription transcription)
        {
            string GetAudioIdentifier(bool isMultiSpeaker)
            {
                if (isMultiSpeaker)
                {
                    return "Speaker separated";
                }
                return "Not speaker separated";
            }

            string GetDuration()
            {
                double endTime = 0.0;

                foreach (var item in transcription.results.items)
                {
                    if (Convert.ToDouble(item.end_time) > endTime)
                        endTime = Convert.ToDouble(item.end_time);
                }

                // For example, a largest end_time of 125.4 rounds to 125 seconds and prints as
                // "00:02:05".
                TimeSpan ts = new TimeSpan(0, 0, Convert.ToInt32(Math.Round(endTime)));
                return ts.ToString("hh':'mm':'ss''");
            }

            // Averages the first alternative's confidence of every non-punctuation item;
            // punctuation is skipped so its values do not pull the average.
            string GetAverageConfidence()
            {
                List<double> confidences = new List<double>();

                foreach (var item in transcription.results.items)
                {
                    if (item.type != "punctuation")
                    {
                        confidences.Add(Convert.ToDouble(item.alternatives[0].confidence));
                    }
                }

                // With no non-punctuation items the list is empty and Average throws
                // InvalidOperationException, which the Convert methods catch and turn into their
                // fallbacks.
                var avgConfidence = confidences.Average();

                // The "P" format multiplies by 100 with two decimals in invariant culture, so
                // 0.9234 prints as "92.34 %".
                return avgConfidence.ToString("P", System.Globalization.CultureInfo.InvariantCulture);
            }

            // Interpolates the job name and the three computed values into a fixed header; the
            // image is embedded inline so the HTML needs no outside file.
            return $@"<div class=""container-header"">
	<img class=""container-fentelix-image"" src=""data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAK4AAAAvCAMAAABNPgGhAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAALxUExURQAAAP///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////65B4ZoAAAD6dFJOUwABAgMEBQYHCAkKCwwNDg8QERITFBUWFxgZGhscHR4fICEiIyQlJicoKSorLC0uLzAxMjM0NTY3ODk6Ozw9QEFCQ0RFRkdISUpLTE1OT1BRUlNUVVZXWFlaW1xdXl9gYWJjZWZnaGlrbG1ub3Bxc3R1dnd4eXp7fH1+f4CBgoOEhYaHiImKi4yNjo+QkZKTlJWWl5iZmpucnZ6foKGio6SlpqeoqaqrrK2ur7CxsrO0tba3uLm6u7y9vr/AwcLDxMXGx8jJysvMzc7P0NHS09TV1tfY2drb3N3e3+Dh4uPk5ebn6Onq6+zt7u/w8fLz9PX29/j5+vv8/f6KAubAAAAACXBIWXMAACHVAAAh1QEEnLSdAAAIyklEQVRoQ9WZe1xVVRbH9+UhCRd5yNMHkDo+JjHtYWBTvkYcbMZJmzKZIs3RMWqASU0MGoemBDEgkGTywQwamQKa+EBCJgdzpoeTOaaZldqIiiLgi8Dz1/zW3uvce87tXv9Q+Hzw+8d1rbX3OffH3mvvvfZVdDleY0tateZ0X3a7OZFlHRqxgv3ujXWTFKtpmznQvZneBqmnD3xeMYYD3ZscqD3wQC//Hux3c96G3AK2u4CBz76W/cIodjqBYsh9w42dzsY96Sjl2qms3hy4ZUhunjs7nYxPttp0sI5DOXSrdKHcgL8qrURlHw7eIlJulyRD2N+UUkV55+gtxKuWs92p9N2sdOpsvrHeqJyqF3oK0Suh5P0lwSrk89CLa8orS/80OUD5HnEpyfvwpn+kJqeMtXjM3podoRokPVO2veQnLBPKNvwcXlRiwabK9a9M8FGNjPvgZ3I3Vr6XlziIAzYitymVdioCuckZbvma9sPjYlgFZXsGJafn1G1X1INtexO9qc+Mi8onzo+ObdG0Yg+KK2Z1aNfnif6HNO2gv99Lx67LbteqfsHNRHTuKRW+/t1f7uSYYmCtjJsoDeJGJ1h3oUPqgI9lx3e9hAjOvSptxepw9MlkRzJzIj6+jVZPA2+azIUiph2H3qOlsovkwu8t3EM8eZRjxCcTOEoM/5CjmrbF/mwpz7ITfHegPVvlT0uiRYS+Q1bb0b3/PC53l4owIWL2t16kffFaU3PrhxEDv9S0jnn8uBAjz2haU5yIvaZprcfQqWH/R9/Tg9qlp7jHXEyHpv1vf93BS9KYzHEh7vkXBSTvhnrTalaUuMwH3+2You8xNOc+yBrnKTxXove11RP6BwdHPFpFM1jsKUT4vSPLYb4z+p77QoXbGphlMkuIefDqA0SMmpOD84eFhPxkzidkfz1Qdph6AXb9rMEhQX1isppgHxkh40KMOUDdJGtwQPivY0fTNvhzF0dILri6Okam4wwIvzibp9GaCa89Qdr0Z+RIS/wWI31azwavLWhYihmQcmuGqmgURbXFZEb+B9Y6fblP+QbeeixtMNGeI0VSXtB6dl3nr5J7JVWdAMGYnfYF0iR60PzUy5kxHBP9DsLWsyG6EcvvAZb7zd0cFZQx2h6StQRGjf3LH8P4tk4la8pJtEg6crjmD1zLEZf5q+Su5AMgAfY+w31hKAajbSZZxlONRnorViWRArsaZZqUy8NPpME9/lMMLv62pl9xEHjQEbYOM/mbBhiStpeRbwpfe/6u7cUxE1Jug55NG+Gksi15A4HVlBtGufGXNa1RPeKxE/HnYJDcy4/JmGQsMubseCEeR3udlYNEPHbFE/3F4O/QIGn5A7cQvm9xVNP0lSq8B9grCSm3nBdOn6+QF6b6+wlk70f9YBjl+tFKSpHmvRijhrtgkNxzD8qY5K6zWAS/FG5UJxsGXYjQzxGZJBbhU3LhWYpan3z91Xh6vb+tgHiLV1D8xs9qF+mlmpS7jJ2xWMTH+ShTjMI2dXI0DKNcsRROtcyGBdjtSskiuWdjKKQYgsxsmS58sK23z+KYohIPp4o38Uk0yJUcuBb7YFMmvaiXPr751CDEnPPkrFSrU8ldomyRQN+ZnfGKjfRVWBnN49BkkvsgNtAzpM1ahbCcNSk3lizFkFOQO00EYSzbN6Xz64iML/BImZiGT3Di17J3qvKW3wHbR+VvxxRqcE9RJ2zrJPIc5P7uB9nmQFscmkxy/Xdjs34ZRuxpTTss6wAXcvt9q97hwG5hLaF/D0+Und3prCLyKSt9czDJDYtp/XktRTJKaH1QG8mlbyacy/1qOJpMckUyvBo/NSpFMsdcybWtKBPzsWcu2rY7n5e4XLCSFVQaucWlLXyY4tblet3e/gT5DnKfxnc2rskrNFKUF+e4MwhxP0a1aZzww8OXp8uIC7nB/8VX7crldzFFSXKrCLBvrQulJiLPUMoFFnFQ02pDVMgkdxI2mSPO92ez3DvoV4d0cX8zShbV34Vc3z1IpkSOuab3e6RJsoLyVxJir9s/vY9jJrmDsJybaOp/jFmumI9yYk9AEoLZKuBCric9l86xGxBegX6KN/mYMlTC9bY7sklujxo4yCsnOMgdhuOuJX4rPmSSuZQr5uK5nXwC3oi+tL8pimUBMQjzwnxgL+pNcsUCOPXmaig6Rop0kGuhOrMW9cJePrFcyb0bWd4sawQbvcc7q1+C7XoL8c4Rhkq4L3cBZrn0JR2or2z0SDp28hkyHOSKmbyJvMi+K7me9HtKfRRHiYeqz7xtKz8N9KEaVVHgPcpeCf/deJk3yxXp8Noy9PG1DF+Lfa+MTEe5dF6D83pWuZIrfoZzUauy3T6Cnkfx3hTJnolwu94Nn7GBisX0U4mD3HCZMTsSRoT1Dhs6KUtu8s9Tg6NcC12NUW3o+45LuWIx9TuWNiYiKDgq9rk68qqcVlui7/vUaKbA3FXKNSzdkVSB4CZQV113CAqwa2bJleooV0yW2WC7BEm5hupIypVbslUVAY37d9f8G3UPqLff9Mz0w2lpJtd8oxbWagQz2CFGkH47X8xWy5puPIWG+68Ioav811SMSWKgvskgdxhy4JIqCHxflZc1nQu5VOE5Z4DteJO0/9lWCTM0qddlAa7jn/yp/vpz+1L7c5SmVNWMOrmIlHCRJ0TEEU37Uu8MwuqRAfzHWOIq9Fr80pGCMcY5cmQAjZ7O1bQfdx1StGORQyoFTcssrdq1pTj1YfvFImzZzmV0ibcRWIs7qK2EFuKRLRWPsCkZV17F5zzwiEleVblze2nmDOMPKs6IpK1fcSXVNhhGnG7iXt7GmSdsh6MiDhXqIcOOKNwchsLi8AKPng5vcE6EnoyNc52qvTksq/DGQnY6lbDlJ2gd7JH1bmdxJyrDq1QIdwHRc9L+OMX5XnezJKES/RgV7+2BN60I4/7XvRmP+0nL7fF/VsCyDIO7/bbJBV/6mTWZne6PF0qIw/zz3e1AWP4m+rHkJhHi/w7Nk1NS/ToHAAAAAElFTkSuQmCC"" />
    <div class=""container-product-name"">Refyne Voice Transcription</div>
	</div>
<table class=""standardTable"" style=""margin-top: -4px;"">
    <tr>
        <td style=""width: 140px;"">Job Name</td>
        <td>{transcription.jobName}</td>
    </tr>
    <tr>
        <td style=""width: 140px;"">Transcription Date</td>
        <td>{DateTime.Now}</td>
    </tr>
    <tr>
        <td style=""width: 140px;"">Audio Duration</td>
        <td>{GetDuration()}</td>
    </tr>
    <tr>
        <td style=""width: 140px;"">Audio Ident</td>
        <td>{GetAudioIdentifier(transcription.results.speaker_labels != null)}</td>
    </tr>
    <tr>
        <td style=""width: 140px;"">Avg Confidence</td>
        <td>{GetAverageConfidence()}</td>
    </tr>
</table>";
        }

        /// <summary>
        /// Opens the transcript table with a legend for the word colors; ProcessTranscription
        /// appends the rows and GetTranscriptionEnd closes the table.
        /// </summary>
        public string GetTranscriptionTableStart()
        {
            return @"<p class=""explanatoryText"" style=""font-weight:bold; font-style: italic;"">Call Transcription</p>
<p class=""explanatoryText"" style=""font-size: 8pt;"">WORD CONFIDENCE: &gt;=90% BLACK, <span class=""brownWord"">&gt;=50% BROWN</span>, <span class=""redWord"">&lt;50% RED</span>, <span class=""redWordItalics"">&lt;30% RED ITALICS</span></p>
<table class=""standardTable"">
    <thead>
        <tr>
            <th>START</th>
            <th>SPEAKER</th>
            <th>TRANSCRIPTION</th>
        </tr>
    </thead>";
        }

        /// <summary>
        /// Converts a seconds string to hh:mm:ss for the START column.
        /// </summary>
        private string ConvertTimestamp(string time)
        {
            // Math.Round uses banker's rounding by default, so "2.5" gives 2 and "3.5" gives 4;
            // "65.6" gives 66 and shows as "00:01:06".
            var seconds = Convert.ToInt32(Math.Round(Convert.ToDouble(time)));
            TimeSpan ts = new TimeSpan(0, 0, seconds);
            return ts.ToString("hh':'mm':'ss''");
        }

        private string GetEndTableRow()
        {
            return @"</tr>";
        }

        private string GetEndTranscriptionCell()
        {
            return @"</td>";
        }

        private string GetSpeakerAndTimeColumns(string speaker, string timeCode)
        {
            // Rewrites labels such as "spk_1" to "Speaker 1"; a label without "spk_" is shown
            // unchanged, as with the fixed "Speaker" used when there are no labels.
            return $@"<td class=""bold"">{ConvertTimestamp(timeCode)}</td><td style=""white-space:nowrap;"">{speaker.Replace("spk_", "Speaker ")}</td>";
        }

        private string GetStartTableRow()
        {
            return @"<tr>";
        }

        private string GetStartTranscriptionCell()
        {
            return @"<td>";
        }

        private string GetTranscriptionBoilerplateHtml()
        {
            string result = @"<html>
<head>
    <title></title>
    <style>
        body {
            margin-left: 0.75in;
        }

		 .container-header {
			background-color: #3F2A56;
			border-bottom: solid 4px white;
			border-right: solid 1px black;
			height: 52px;
			width: 100%;
			width: 7in;
			color: white;
		}

        .container-fentelix-image {
            padding-top: 16px;
            padding-left: 12px;
            height: 26px;
        }

		.container-product-name {
			font-size: 14pt;
			padding-right: 12px;
			padding-top: 20px;
			font-family: Calibri, Arial, Verdana;
            float: right;
            vertical-align: bottom;
            display: flex;
		}

        .standardTable {
            background: white;
            color: black;
            width: 7in;
            border-collapse: collapse;
            font-family: Calibri, Arial, Verdana;
            font-size: 10pt;
            border: 1px solid black;
        }

        .standardTable thead th {
            background: #D9D9D9;
            color: black;
            border-bottom: 1px solid black;
            text-align: left;
            padding-left: 4px;
        }

        .standardTable tr {
            page-break-inside: avoid;
        }

        .standardTable td {
            border-color: black;
            border-style: solid;
            border-width: 0 0 1px 1px;
            padding: 2px 10px 2px 4px;
 			vertical-align: top;
        }

        .bold {
            font-weight: bold;
        }

        .explanatoryText {
            font-family: Calibri, Arial, Verdana;
            font-size: 10pt;
            width: 7in;
            line-height: 90%;
       }

        .brownWord {color: #813112;}
        .redWord {color: red;}
        .redWordItalics {font-style: italic; color: red;}
        .speakerBlock {display: inline-block; width: 160px; color: darkblue;}
    </style>
</head>
<body>";
            return result;
        }

        private string GetTranscriptionEnd()
        {
            return @"</table>
</body>
</html>";
        }

        /// <summary>
        /// Words styled blackWord are returned bare, matching case-insensitively, so plain text
        /// needs no span; every other class wraps the word in a span with that class.
        /// </summary>
        private string GetTranscriptionWordStyled(string styleClass, string word)
        {
            if (styleClass.ToLower() != "blackword")
            {
                return $@"<span class=""{styleClass}"">{word}</span>";
            }
            else
            {
                return word;
            }
        }

        /// <summary>
        /// Thresholds are checked from high to low, then the below-0.30 rule overrides: 0.95 gives
        /// blackWord, 0.70 brownWord, exactly 0.50 redWord, and 0.20 redWordItalics. The default of
        /// 0.0 therefore gives redWordItalics.
        /// </summary>
        private string GetWordStyleClass(double confidence = 0.0)
        {
            string styleClass;

            if (confidence >= .90)
            {
                styleClass = "blackWord";
            }
            else if (confidence > .50)
            {
                styleClass = "brownWord";
            }
            else
            {
                styleClass = "redWord";
            }

            if (confidence < .30)
            {
                styleClass = "redWordItalics";
            }

            return styleClass;
        }

        /// <summary>
        /// Walks the item list once, appending each word or punctuation mark to the current table
        /// cell and opening a new row whenever the speaker changes, or, without speaker labels,
        /// after a long sentence. The HTML is the boilerplate, then the stats header, then the
        /// table start, then the rows, then the closing tags.
        /// </summary>
        private string ProcessTranscription(AmazonTranscription transcription)
        {
            var builder = new StringBuilder(1024);
            var itemCount = transcription.results.items.Count;
            string content, type, punctuation = string.Empty;
            double confidence;
            string speaker = string.Empty; string nextTimecode = string.Empty;
            string currentTimecode;
            // Each entry is a speaker label and the start time of the run where that speaker
            // begins talking.
            var speakers = new List<(string, double)>();
            // Despite its name, this counts pronunciation items (words) since the last row break,
            // not characters.
            var charCount = 0;
            var speakerIndex = 0;
            var isMultiSpeaker = transcription.results.speaker_labels != null;
            
            // Only segments where the label differs from the previous one are kept, so spk_0,
            // spk_0, spk_1, spk_0 becomes three entries and adjacent entries always have different
            // labels.
            if (isMultiSpeaker)
            {
                var prevSpeaker = string.Empty;
                // build timecode and speaker lists
                foreach (var item in transcription.results.speaker_labels.segments)
                {
                    if (item.speaker_label != prevSpeaker)
                    {
                        double timeCode = Convert.ToDouble(item.start_time);

                        speakers.Add((item.speaker_label, timeCode));
                        prevSpeaker = item.speaker_label;
                    }
                }
            }

            // The order matters because the style sheet opens the html and body, and the table
            // start must come right before the first row.
            builder.Append(this.GetTranscriptionBoilerplateHtml());
            builder.Append(this.GetTranscriptionJobStats(transcription));
            builder.Append(this.GetTranscriptionTableStart());

            for (int i = 0; i < itemCount; i++)
            {
                var item = transcription.results.items[i];
                ResultItem nextItem = null;

                // nextItem stays null on the last item, which stops the speaker-change check from
                // firing there.
                if (i < itemCount - 1)
                {
                    nextItem = transcription.results.items[i + 1];
                }

                content = item.alternatives[0].content;
                confidence = Convert.ToDouble(item.alternatives[0].confidence);
                currentTimecode = item.start_time;
                string styleClass = this.GetWordStyleClass(confidence);

                // Punctuation items carry no start time, so the lookahead skips one item to find
                // it; when neither of the next two items has one, nextTimecode keeps its earlier
                // value.
                if (i < itemCount - 1 && !string.IsNullOrEmpty(transcription.results.items[i + 1].start_time))
                {
                    nextTimecode = transcription.results.items[i + 1].start_time;
                }
                else if (i < itemCount - 2 && !string.IsNullOrEmpty(transcription.results.items[i + 2].start_time))
                {
                    nextTimecode = transcription.results.items[i + 2].start_time;
                }

                type = item.type;

                // A word is preceded by a space and counted; punctuation attaches directly to the
                // previous word. Any other type reuses the separator left from the previous item.
                if (type == "pronunciation")
                {
                    punctuation = " ";
                    charCount += 1;
                }
                else if (type == "punctuation")
                {
                    punctuation = string.Empty;
                }

                builder.Append(punctuation);

                // The first item opens the first row using the first speaker run, or the generic
                // "Speaker" label when there are no speaker labels.
                if (i == 0)
                {
                    // With speaker labels this throws if the speaker list is empty.
                    speaker = isMultiSpeaker ? speakers[speakerIndex].Item1 : "Speaker";

                    builder.Append(this.GetStartTableRow());
                    builder.Append(this.GetSpeakerAndTimeColumns(speaker, currentTimecode));
                    builder.Append(this.GetStartTranscriptionCell());
                }

                if (type == "punctuation")
                {
                    builder.Append(content);
                }
                else
                {
                    builder.Append(this.GetTranscriptionWordStyled(styleClass, content));
                }

                // The speaker advances only while a later run exists, and never on the first item,
                // because that one has already opened its row.
                if (isMultiSpeaker && i > 0 && speakerIndex < speakers.Count &&
                    speakerIndex + 1 < speakers.Count)
                {
                    double nextSpeakerTime = speakers[speakerIndex + 1].Item2;

                    // Switches when the upcoming word's start time has reached the next run's
                    // start and the next item is a word, so trailing punctuation stays with the
                    // current speaker's row. The new row shows the run's start time, not the
                    // word's.
                    if (Convert.ToDouble(nextTimecode) >= nextSpeakerTime && nextItem != null &&
                        nextItem.type == "pronunciation")
                    {
                        speakerIndex += 1;

                        if (speaker != speakers[speakerIndex].Item1)
                        {
                            speaker = speakers[speakerIndex].Item1;
                            builder.Append(this.GetEndTranscriptionCell());
                            builder.Append(this.GetEndTableRow());
                            builder.Append(this.GetStartTableRow());
                            builder.Append(this.GetSpeakerAndTimeColumns(speaker, speakers[speakerIndex].Item2.ToString()));
                            builder.Append(this.GetStartTranscriptionCell());
                        }
                    }
                }

                // Without speaker labels, rows are split on sentence ends instead: a ".", "!" or
                // "?" after more than 15 words since the last split closes the row and opens a new
                // one stamped with the next word's start time.
                if (!isMultiSpeaker)
                {
                    bool addNewline = content == "." || content == "!" || content == "?";

                    if (type == "punctuation" && addNewline && charCount > 15)
                    {
                        builder.Append(this.GetEndTranscriptionCell());
                        builder.Append(this.GetEndTableRow());
                        builder.Append(this.GetStartTableRow());

                        charCount = 0;

                        builder.Append(GetSpeakerAndTimeColumns(speaker, nextTimecode));
                        builder.Append(this.GetStartTranscriptionCell());
                    }
                }
            }

            // Appends the closing table, body and html tags after the last item.
            builder.Append(this.GetTranscriptionEnd());

            return builder.ToString();
        }
    }
}
