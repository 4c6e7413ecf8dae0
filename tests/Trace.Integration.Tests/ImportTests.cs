using System;
using System.Data.SqlClient;
using System.IO;
using LandaRen.Core.Configuration.Settings;
using Trace.Integration.Import.BaseClasses;
using Trace.Integration.Import.ImportFileInfoDerivations;
using Trace.Integration.Import.ImportPostProcessorDerivations;
using Trace.Integration.Import.ImportProfiles;
using Xunit;

namespace Trace.Integration.Tests
{
    public class ImportTests
    {
        private const string DefaultMetadata = @"<ImportFile>
  <ImageFile name=""doc1.pdf"" />
  <TransactionDate value=""2024-03-15 14:30:00"" duration=""42"" />
  <RelatedTrackingNumber value=""777"" />
  <Hospital facility=""North Campus"" siteid=""7"" />
  <Assignment userid=""1234567"" teamid=""TEAM1"" />
  <Notifications>
    <Recipient type=""user"" id=""1234567"" />
    <Recipient type=""User"" id=""D9"" />
  </Notifications>
  <Destinations>
    <Destination type=""email"" number=""records@clinic.example"" />
    <Destination number=""5551234"">
      <Coversheet to=""Dr. Roe"" tolocation=""Ward 3"" from=""Records"" subject=""Scan"" company=""Clinic"" message=""Please file"" />
    </Destination>
  </Destinations>
  <PatientData>
    <Patient id=""12345"" account=""A-1"" mrn=""M-9"" firstname=""Jane"" lastname=""Doe"" dob=""1980-02-03"">
      <AdditionalData><Data id=""18"" name=""AccessionNumber"" value=""ACC1"" /><Data id=""x"" name=""Room"" value=""4"" /></AdditionalData>
    </Patient>
    <Patient id=""22"" dob=""unknown"" />
  </PatientData>
</ImportFile>";

        [Fact]
        public void Default_profile_reads_the_metadata_file()
        {
            using (var folder = new TempFolder())
            {
                var info = new ImportFileInfoDefault();

                Assert.True(info.Parse(folder.File("doc1.xml", DefaultMetadata), TempFolder.Server, new ImportConfiguration()), info.LastException?.ToString());

                Assert.Equal(new Guid("E6E17FCA-1BF6-4A68-936D-5A0DBABF1C0B"), info.ProfileID);
                Assert.Equal("doc1.xml", info.InfoFileName);
                Assert.Equal("doc1.pdf", info.ImageFileName);
                Assert.Equal(ImportImageFileTypes.PDF, info.ImageFileType);
                Assert.Equal(new DateTime(2024, 3, 15, 14, 30, 0), info.TransactionDate);
                Assert.Equal(42, info.RecordingDuration);
                Assert.Equal(777, info.RelatedTrackingNumber);
                Assert.Equal(("North Campus", "7"), (info.SiteName, info.SiteID));
                Assert.Equal(("1234567", "TEAM1"), (info.AssignmentUserID, info.AssignmentTeamID));
                Assert.Equal(("DOC", "IMP", "DX", "Complete"), (info.TransactionType, info.TransactionSubType, info.TraceApplicationCode, info.TransactionStatus));

                // Only the exact type "user" names a user; anything else is a department.
                Assert.Equal(ImportNotificationRecipientTypes.User, info.NotificationList[0].NotificationRecipientType);
                Assert.Equal(ImportNotificationRecipientTypes.Department, info.NotificationList[1].NotificationRecipientType);
                Assert.Equal("D9", info.NotificationList[1].NotificationRecipientID);

                Assert.Equal(ImportDestinationTypes.Email, info.DestinationList[0].DestinationType);
                Assert.Null(info.DestinationList[0].Coversheet);
                var fax = info.DestinationList[1];
                Assert.Equal((ImportDestinationTypes.Fax, "5551234"), (fax.DestinationType, fax.Destination));
                Assert.True(fax.Coversheet.IsCoversheetSelected);
                Assert.Equal(("Dr. Roe", "Ward 3", "Records", "Please file"), (fax.Coversheet.FaxDestination, fax.Coversheet.ToLocation, fax.Coversheet.FaxSender, fax.Coversheet.Notes));

                var patient = info.PatientList[0];
                Assert.Equal(("12345", "A-1", "M-9", "Jane", "Doe"), (patient.PrimaryPatientID, patient.AccountNumber, patient.MedicalRecordNumber, patient.FirstName, patient.LastName));
                Assert.Equal(new DateTime(1980, 2, 3), patient.DOB);
                Assert.Equal((18, "ACC1"), (patient.FieldList[0].FieldID, patient.FieldList[0].FieldValue));
                Assert.Equal(0, patient.FieldList[1].FieldID);
                Assert.Equal(DateTime.MinValue, info.PatientList[1].DOB);
            }
        }

        [Fact]
        public void Metadata_without_an_image_name_fails_the_parse()
        {
            using (var folder = new TempFolder())
            {
                var info = new ImportFileInfoDefault();

                Assert.False(info.Parse(folder.File("bad.xml", "<ImportFile><ImageFile name=\" \" /></ImportFile>"), TempFolder.Server, new ImportConfiguration()));
                Assert.IsType<InvalidOperationException>(info.LastException);
                Assert.False(info.Parse(Path.Combine(folder.Path, "missing.xml"), TempFolder.Server, new ImportConfiguration()));
                Assert.IsType<FileNotFoundException>(info.LastException);
            }
        }

        [Theory]
        [InlineData("scan.Pdf", ImportImageFileTypes.PDF)]
        [InlineData("scan.tif", ImportImageFileTypes.TIFF)]
        [InlineData("scan.TIFF", ImportImageFileTypes.TIFF)]
        [InlineData("call.cca", ImportImageFileTypes.CCA)]
        public void User_profile_takes_the_file_itself_and_assigns_its_user(string fileName, ImportImageFileTypes type)
        {
            var info = new ImportFileInfo540User1879227();

            Assert.True(info.Parse("/share/in/" + fileName, TempFolder.Server, new ImportConfiguration()));

            Assert.False(info.UsesMetadataFile);
            Assert.Equal(fileName, info.ImageFileName);
            Assert.Equal(type, info.ImageFileType);
            Assert.Equal("1879227", info.AssignmentUserID);
            Assert.Empty(info.PatientList);
        }

        [Theory]
        [InlineData("X_Doe_Jane_2001-02-03.pdf", 0)]
        [InlineData("X_Doe_Jane_2001-02-03_1.pdf", 1)]
        public void Name_profile_adds_a_patient_only_for_a_date_in_the_fourth_part(string fileName, int patients)
        {
            var info = new ImportFileInfo210();

            Assert.True(info.Parse("/share/in/" + fileName, TempFolder.Server, new ImportConfiguration()), info.LastException?.ToString());
            Assert.Equal(patients, info.PatientList.Count);
        }

        [Fact]
        public void Alert_profile_reads_the_namespaced_metadata()
        {
            using (var folder = new TempFolder())
            {
                var info = new ImportFileInfo411();
                var metadata = folder.File("alert.xml", @"<alert xmlns=""http://www.incident.com/cap/1.1""><info>
  <instructions>7654321</instructions><eventCode><value>5559876</value></eventCode><resource><uri>/share/in/report.tif</uri></resource>
</info></alert>");

                Assert.True(info.Parse(metadata, TempFolder.Server, new ImportConfiguration()));

                Assert.Equal("7654321", info.AssignmentUserID);
                Assert.Null(info.AssignmentTeamID);
                Assert.Equal(("report.tif", ImportImageFileTypes.TIFF), (info.ImageFileName, info.ImageFileType));
                Assert.Equal((ImportDestinationTypes.Fax, "5559876"), (info.DestinationList[0].DestinationType, info.DestinationList[0].Destination));
                Assert.Equal((18, "AccessionNumber"), (info.PatientList[0].FieldList[0].FieldID, info.PatientList[0].FieldList[0].FieldName));
            }
        }

        [Fact]
        public void Hl7_post_processor_does_nothing_without_patients()
        {
            var info = new ImportFileInfoRaw();
            info.Parse("/share/in/a.pdf", TempFolder.Server, new ImportConfiguration());

            Assert.True(new ImportPostProcessorHL7().Process(info, new ImportProfile(), 5001, null));
        }

        [Fact]
        public void Hl7_post_processor_with_patients_reaches_the_indexing_database()
        {
            using (var folder = new TempFolder())
            {
                var info = new ImportFileInfoDefault();
                info.Parse(folder.File("hl7.xml", "<ImportFile><Hospital siteid=\"9\" /><PatientData><Patient id=\"4711\" /></PatientData></ImportFile>"), TempFolder.Server, new ImportConfiguration());
                var processor = new ImportPostProcessorHL7();

                Assert.False(processor.Process(info, new ImportProfile(), 5002, TempFolder.Server));
                Assert.IsType<SqlException>(processor.LastException);
                Assert.Same(info, processor.FileInfo);
                Assert.Equal(5002, processor.TrackingNumber);
            }
        }

        [Fact]
        public void Feedback_post_processor_writes_the_tracking_number_beside_the_share()
        {
            using (var folder = new TempFolder())
            {
                var info = new ImportFileInfoDefault();
                info.Parse(folder.File("consent.xml", "<ImportFile />"), TempFolder.Server, new ImportConfiguration());

                Assert.True(new ImportPostProcessor586Sfr().Process(info, new ImportProfile { ShareDirectory = folder.Path }, 5004, TempFolder.Server));

                Assert.Equal("5004", File.ReadAllText(Path.Combine(folder.Path, "feedback", "consent.txt")));
            }
        }

        [Fact]
        public void Transcription_post_processor_closes_the_request_in_the_database()
        {
            var info = new ImportFileInfoRaw();
            info.Parse("/share/in/t.pdf", TempFolder.Server, new ImportConfiguration());
            var processor = new ImportPostProcessorTrx();

            Assert.False(processor.Process(info, new ImportProfile(), 5005, TempFolder.Server));
            Assert.IsType<SqlException>(processor.LastException);
        }
    }
}
