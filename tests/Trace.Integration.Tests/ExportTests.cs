using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using BitMiracle.LibTiff.Classic;
using LandaRen.Core.Configuration.Settings;
using Microsoft.Extensions.Configuration;
using Trace.Integration.Export.Admin.Profiles;
using Trace.Integration.Export.ExportTools;
using Trace.Integration.Export.Models;
using Trace.Integration.Export.Transactions.DataAccess;
using Trace.Integration.Export.Transfer;
using Trace.Integration.Export.Utilities;
using Trace.Integration.Lib.Api.Export;
using WebAlvetor.ABCpdf12;
using Xunit;

namespace Trace.Integration.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Export settings given here instead of the service's configuration rows.
        /// </summary>
        private sealed class GivenExportConfiguration : ExportConfiguration
        {
            public GivenExportConfiguration(Dictionary<string, string> settings)
            {
                Config = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
            }
        }

        private static readonly TransferPatientInfoItem Patient = new TransferPatientInfoItem
        {
            PatientName = "Doe, Jane",
            MedicalRecordNumber = "M-9"
        };

        private static byte[] MakePdf(params int[] rotations) => MakePdf("0 0 612 792", rotations);

        /// <summary>
        /// One page of the given size per rotation, each with its number as text in its top 40 points.
        /// </summary>
        private static byte[] MakePdf(string mediaBox, params int[] rotations)
        {
            using (var doc = new Doc())
            using (var stream = new MemoryStream())
            {
                doc.MediaBox.String = mediaBox;
                foreach (var rotation in rotations)
                {
                    doc.AddPage();
                    doc.PageNumber = doc.PageCount;
                    doc.Rect.String = doc.MediaBox.String;
                    doc.Rect.Bottom = doc.Rect.Top - 40;
                    doc.FontSize = 20;
                    doc.AddText("Source page " + doc.PageCount);
                    doc.SetInfo(doc.Page, "/Rotate:Num", rotation.ToString());
                }

                doc.Save(stream);
                return stream.ToArray();
            }
        }

        private static string PdfText(string path)
        {
            var start = new ProcessStartInfo("pdftotext", $"-layout \"{path}\" -") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                var text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
        }

        [Fact]
        public void Pdf_copier_copies_the_chosen_pages_with_their_rotation_and_a_footer()
        {
            using (var folder = new TempFolder())
            {
                var output = Path.Combine(folder.Path, "out.pdf");
                var config = new GivenExportConfiguration(new Dictionary<string, string> { ["CUSTOM_FOOTER_FORMAT"] = "{NAME} MRN {MRN} page {PAGE}" });

                var pages = new PdfCopier(config, MakePdf(0, 90, 180), output, "3,1", Patient).ProcessPdf();

                Assert.Equal(2, pages);
                using (var doc = new Doc())
                {
                    doc.Read(output);
                    Assert.Equal(2, doc.PageCount);
                    doc.PageNumber = 1;
                    Assert.Equal("180", doc.GetInfo(doc.Page, "/Rotate:Num"));
                    doc.PageNumber = 2;
                    Assert.Equal("0", doc.GetInfo(doc.Page, "/Rotate:Num"));
                }

                var text = PdfText(output);
                Assert.Contains("Source page 3", text);
                Assert.Contains("Doe, Jane MRN M-9 page 1 of 2", text);
                Assert.Contains("Doe, Jane MRN M-9 page 2 of 2", text);
            }
        }

        [Fact]
        public void Pdf_copier_copies_the_pages_of_an_a4_source_whole()
        {
            using (var folder = new TempFolder())
            {
                var output = Path.Combine(folder.Path, "a4.pdf");

                Assert.Equal(2, new PdfCopier(new ExportConfiguration(), MakePdf("0 0 595 842", 0, 0, 0), output, "1-2", null).ProcessPdf());

                using (var doc = new Doc())
                {
                    doc.Read(output);
                    doc.PageNumber = 2;
                    Assert.Equal("0 0 595 842", doc.MediaBox.String);
                }

                Assert.Contains("Source page 2", PdfText(output));
            }
        }

        [Fact]
        public void Pdf_copier_zoom_draws_each_page_as_a_picture()
        {
            using (var folder = new TempFolder())
            {
                var output = Path.Combine(folder.Path, "zoomed.pdf");
                var config = new GivenExportConfiguration(new Dictionary<string, string> { ["PDF_ZOOM_PERCENT"] = "90" });

                Assert.Equal(2, new PdfCopier(config, MakePdf(0, 0), output, null, null).ProcessPdf());

                Assert.DoesNotContain("Source page", PdfText(output));
            }
        }

        /// <summary>
        /// A black and white fax TIFF (204x196 dpi) whose page n is n * 100 pixels wide.
        /// </summary>
        private static byte[] MakeTiff(int pageCount)
        {
            var path = Path.GetTempFileName();
            using (var tiff = Tiff.Open(path, "w"))
            {
                for (var page = 1; page <= pageCount; page++)
                {
                    var width = page * 100;
                    tiff.SetField(TiffTag.IMAGEWIDTH, width);
                    tiff.SetField(TiffTag.IMAGELENGTH, 50);
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 1);
                    tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tiff.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX4);
                    tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
                    tiff.SetField(TiffTag.ROWSPERSTRIP, 50);
                    tiff.SetField(TiffTag.XRESOLUTION, 204.0);
                    tiff.SetField(TiffTag.YRESOLUTION, 196.0);
                    tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    tiff.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
                    tiff.SetField(TiffTag.PAGENUMBER, page - 1, pageCount);
                    var row = new byte[(width + 7) / 8];
                    for (var y = 0; y < 50; y++)
                    {
                        row[0] = (byte)(y % 2 == 0 ? 0xF0 : 0x0F);
                        tiff.WriteScanline(row, y);
                    }

                    tiff.WriteDirectory();
                }
            }

            var data = File.ReadAllBytes(path);
            File.Delete(path);
            return data;
        }

        /// <summary>
        /// Width, compression and resolution of each page, e.g. "100 CCITT_T6 204x196" (CCITT_T6 is Group 4).
        /// </summary>
        private static List<string> TiffPages(string path)
        {
            var pages = new List<string>();
            using (var tiff = Tiff.Open(path, "r"))
            {
                do
                {
                    pages.Add($"{tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt()} {(Compression)tiff.GetField(TiffTag.COMPRESSION)[0].ToInt()} " +
                        $"{tiff.GetField(TiffTag.XRESOLUTION)?[0].ToFloat()}x{tiff.GetField(TiffTag.YRESOLUTION)?[0].ToFloat()}");
                }
                while (tiff.ReadDirectory());
            }

            return pages;
        }

        [Fact]
        public void Tiff_copier_copies_the_chosen_pages_in_range_order()
        {
            using (var folder = new TempFolder())
            {
                var output = Path.Combine(folder.Path, "out.tif");

                Assert.Equal(2, new TiffCopier(MakeTiff(3), output, "3,1", Patient).ProcessTiff());

                Assert.Equal(new[] { "300 CCITT_T6 204x196", "100 CCITT_T6 204x196" }, TiffPages(output));
            }
        }

        [Fact]
        public void Tiff_copier_saves_a_single_page_on_its_own()
        {
            using (var folder = new TempFolder())
            {
                var output = Path.Combine(folder.Path, "one.tif");

                Assert.Equal(1, new TiffCopier(MakeTiff(3), output, "2", null).ProcessTiff());

                Assert.Equal(new[] { "200 CCITT_T6 204x196" }, TiffPages(output));
            }
        }

        [Fact]
        public void File_exporter_writes_nothing_while_the_media_store_is_unreachable()
        {
            using (var folder = new TempFolder())
            {
                var server = TempFolder.Server;
                var config = new ExportConfiguration();
                var settings = new ExportSettings
                {
                    ExportFileType = ExportFileTypeEnum.Pdf,
                    CurrentServer = server,
                    TransferQueue = new TransferQueue(server, config),
                    ImageNamingPattern = "$TRACKNO$",
                    OutputFolder = folder.Path,
                    TemporaryFolder = folder.Path,
                    AreValid = true
                };

                Assert.False(new FileExporter(settings, config).ProcessExport(new ExportData { TrackingNumber = "6001", TransferQueueId = 1, TranType = "DOC" }));
                Assert.Empty(Directory.GetFiles(folder.Path));
            }
        }

        [Fact]
        public void Queue_fill_and_processing_stop_at_the_profile_database_and_log_it()
        {
            var config = new ExportConfiguration();

            new TransferQueueFill(TempFolder.Server, config).FillTransferQueueProcess();
            new TransferQueueProcess(TempFolder.Server, config).ProcessTransferQueue();

            Assert.True(LogCapture.Contains("TransferQueue.FillTransferQueueProcess | Error processing, see exception"));
            Assert.True(LogCapture.Contains("TransferQueue.ProcessTransferQueue | High level error in processing"));
        }

        [Fact]
        public void Transfer_pattern_fills_tokens_from_the_patient_xml()
        {
            var patientXml = new XmlDocument();
            patientXml.LoadXml("<PatientData><PatientID>P1</PatientID><MedicalRecordNumber>M-9</MedicalRecordNumber><PatientAccountNumber>A-1</PatientAccountNumber></PatientData>");

            var name = Patterns.ResolvePattern("{COUNTER}_{TRACKINGNUMBER}_{PATIENTID}_{MRN}_{ACCOUNTNUMBER}_{SITEID}_{DATE_MMDDYYYY}_{GUID}.tif", patientXml, "6001", 3);

            Assert.StartsWith($"3_6001_P1_M-9_A-1__{DateTime.Now:MMddyyyy}_", name);
            Assert.True(Guid.TryParse(name.Substring(name.Length - 40, 36), out _), name);
        }

        [Fact]
        public void Transfer_settings_file_gives_paths_flags_and_teams()
        {
            using (var folder = new TempFolder())
            {
                var path = folder.File("export.xml", @"<ExportSettings>
  <FileNamingPattern>{TRACKINGNUMBER}.xml</FileNamingPattern><FileOutputPath>/srv/out</FileOutputPath>
  <Transactions includeFaxCert=""true"" /><Teams><Team>T1</Team><Team>T2</Team></Teams>
</ExportSettings>");

                var settings = new Export.Utilities.Settings().GetSettings(path);

                Assert.Equal(("{TRACKINGNUMBER}.xml", "/srv/out"), (settings.FileNamingPattern, settings.OutputPath));
                Assert.True(settings.IsIncludingFaxCert);
                Assert.False(settings.IsIncludingGaltaTec);
                Assert.True(settings.IsHL7DataExclusive);
                Assert.Equal(new[] { "T1", "T2" }, settings.TeamList);
            }
        }

        [Fact]
        public void Export_service_accepts_only_completed_failed_and_rejected_updates()
        {
            var service = new ExportService(new TransferQueue(TempFolder.Server, new ExportConfiguration()));

            Assert.True(service.ValidateUpdateInformation(1, 4));
            Assert.False(service.ValidateUpdateInformation(0, 2));
            Assert.False(service.ValidateUpdateInformation(1, (int)TransferQueueStatus.PendingIguana));
            Assert.False(service.UpdateTransferQueueItem(0, 2));
            Assert.False(service.UpdateTransferQueueItem(7, (int)TransferQueueStatus.New));
        }
    }
}
