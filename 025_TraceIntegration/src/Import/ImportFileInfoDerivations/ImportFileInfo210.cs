namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    using System;

    using Trace.Integration.Import.BaseClasses;

    using LandaRen.Core;
    using LandaRen.Core.Utilities;

    /// <summary>
    /// Gets patient details from the image file name alone. There is no metadata file.
    /// </summary>
    public class ImportFileInfo210 : ImportFileInfo
    {
        internal override void SetProfileID()
        {
            this.ProfileID = Guid.Parse("09993679-3FF7-42D9-8147-33ECDB3EA0DF");
            ProfileName = "Northwind Clinic Custom Import";
        }

        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            this.SetImageFilePath(metadataFilePath);

            // Expected form is prefix_Last_First_Date...; for example "X_Doe_Jane_2001-02-03"
            // gives Doe, Jane.
            var sections = this.ImageFileName.Split('_');
            DateTime dob;
            // With four or fewer parts... with three or fewer parts, no patient is added.
            if (sections.Length > 3 && DateTime.TryParse(sections[3], out dob))
            {
                var pat = new ImportPatient
                {
                    AccountNumber = String.Empty,
                    FirstName = sections[2],
                    LastName = sections[1],
                    MedicalRecordNumber = String.Empty,
                    PrimaryPatientID = String.Empty,
                    DOB = dob
                };

                this.PatientList.Add(pat);
            }
        }

        /// <summary>
        /// this derivation does not need or use the metadata file while
        /// executing, but it could be used after executing in a post processing procedure.
        /// Post processors are abstracted and IFileInfos will have different post
        /// processors, so the following will have to be changed to return true
        /// if a metadata file is being required or used for file info post
        /// processing.
        /// </summary>
        public override bool UsesMetadataFile => false;
    }
}
