/*
 * Parses a document whose own file name carries routing data separated by "^^": a fax number, an
 * email address, and a facility ID followed by an extension. The fax number becomes a fax
 * destination. The email address is looked up in the RHA table to set the assigned user. The
 * facility ID is stored as a custom field on a placeholder patient. A missing email address is
 * logged as an error, and a missing third piece adds no patient.
 */
using System;
using System.Linq;
using Dapper;
using Trace.Integration.Import.BaseClasses;
using LandaRen.Core;
using LandaRen.Core.Utilities;
using System.Data.SqlClient;
using System.Diagnostics;

namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    public class ImportFileInfo495 : ImportFileInfo
    {
        #region Constants
        /// <summary>
        /// Custom field number under which the facility ID is attached to the patient.
        /// </summary>
        private const int FACILITY_CUSTOM_FIELD_ID = 1;
        #endregion

        #region Member Functions
        internal override void SetProfileID()
        {
            ProfileID = new Guid("A8A2A763-9926-44C5-992A-8A2A58C992A6");
            ProfileName = "Customer Original Document Profile";  
        }

        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            // This profile has no separate metadata file, so the incoming path is the document
            // itself, and its name is what gets split below.
            SetImageFilePath(metadataFilePath);

            //the 495 requirements document says should be in following format: fax number^^doctor's email^^patientfacilityID.NEWDOCUMENTIMPORT
            string[] items = ImageFileName.Split(new string[] { "^^" }, System.StringSplitOptions.None);

            // A blank first piece, as in a name starting with "^^", ends parsing with no
            // destination, user or patient added.
            if (items.Length == 0
                || String.IsNullOrWhiteSpace(items[0]))
            {
                return;
            }

            //identify the fax number
            ImportDestination destination = new ImportDestination() { Destination = items[0], DestinationType = ImportDestinationTypes.Fax };
            this.DestinationList.Add(destination);

            //identify the assigned user.
            if (items.Length > 1)
            {
                string emailAddress = items[1];

                using (SqlConnection cn = new SqlConnection(CurrentServer.AldavoDb))
                {
                    cn.Open();

                    // TOP 1 has no ORDER BY, so if several rows share the address, any one of them
                    // may come back. FirstOrDefault gives null when none match.
                    string rha = cn.Query<string>("SELECT TOP 1 Rha_Id FROM aldavo.dbo.RHA " +
                                            "WHERE EmailAddr = @emailAddress", new { emailAddress = emailAddress }).FirstOrDefault();

                    // On no match, AssignmentUserID keeps its prior value and only an error is
                    // logged, so the import carries on.
                    if (!String.IsNullOrEmpty(rha))
                    {
                        AssignmentUserID = rha;
                    }
                    else
                    {
                        Log.LogDetail(ApplicationEnum.Integration, "ImportFileInfo495.DoParse",
                            "Importing " + ImageFileName + "; No user found with email address " + emailAddress + "; The fax forwarding of this import will fail.",
                            null, TraceEventType.Error);
                    }
                }
            }
            else
            {
                Log.LogDetail(ApplicationEnum.Integration, "ImportFileInfo495.DoParse",
                            "Importing " + ImageFileName + "; No email address given. The fax forwarding of this import will fail.",
                            null, TraceEventType.Error);
            }

            // The third piece must contain a ".", because the facility ID is everything before the
            // last one. For example, "A.B.NEWDOCUMENTIMPORT" gives "A.B".
            if (items.Length > 2)
            {
                //the 495 requirements document says facility ID will be third item
                var facID = items[2].Substring(0, items[2].LastIndexOf('.')); //3293706.NEWDOCUMENTIMPORT

                // The patient carries empty names and IDs and a fixed placeholder birth date, so
                // only the facility field identifies it.
                ImportPatient importPatient = new ImportPatient()
                {
                    AccountNumber = String.Empty,
                    FirstName = String.Empty,
                    LastName = String.Empty,
                    MedicalRecordNumber = String.Empty,
                    PrimaryPatientID = String.Empty,
                    DOB = new DateTime(1900, 1, 1)
                };

                ImportPatientField importPatientField = new ImportPatientField()
                {
                    FieldID = FACILITY_CUSTOM_FIELD_ID,  //custom field 1 is 'Facility ID'
                    FieldName = "Facility ID",
                    FieldValue = facID
                };

                importPatient.FieldList.Add(importPatientField);

                this.PatientList.Add(importPatient);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// False matches DoParse, which treats the incoming path as the image rather than as
        /// metadata.
        /// </summary>
        public override Boolean UsesMetadataFile
        {
            get { return false; }
        }
        #endregion
    }
}
