/*
 * Builds the import details from an XML metadata file, reading only elements under the root's info
 * elements in the metadataNamespace namespace. The first instructions element gives the assigned
 * user, the first eventCode value gives a single fax destination, and the first resource uri gives
 * the image path. It also adds one patient whose accession field is empty. A missing element
 * yields an empty string rather than an error.
 */
namespace Trace.Integration.Import.ImportFileInfoDerivations
{
    using System;
    using System.Linq;
    using System.Xml.Linq;

    using Trace.Integration.Import.BaseClasses;

    public class ImportFileInfo411 : ImportFileInfo
    {
        private const string metadataNamespace = "http://www.incident.com/cap/1.1";
        private const int accessionFieldID = 18; // corresponds with integration custom field ids
        private const string accessionFieldName = "AccessionNumber";

        internal override void SetProfileID()
        {
            this.ProfileID = Guid.Parse("ACB14763-D8B0-4239-8C99-60A794C80E60");
            this.ProfileName = "Customer Original Document Profile";
        }

        internal override void DoParse(string metadataFilePath, string genericImportUserId, string genericImportTeamId)
        {
            XNamespace any = metadataNamespace;
            XDocument doc = XDocument.Load(metadataFilePath);

            // Team assignment is cleared explicitly, and only a user ID is taken from the XML.
            this.AssignmentTeamID = null;

            var instructions = from code in doc.Root.Elements(any + "info").Elements(any + "instructions") select code;

            this.AssignmentUserID = instructions.Any() ? instructions.ElementAt(0).Value : string.Empty;
            
            var accessionField = new ImportPatientField
            {
                FieldID = accessionFieldID, 
                FieldName = accessionFieldName, 
                FieldValue = string.Empty
            };

            var patient = new ImportPatient();

            patient.FieldList.Add(accessionField);
            this.PatientList.Add(patient);

            // Elements chains across every info element, so the first value in document order
            // wins.
            var destinations = from code in doc.Root.Elements(any + "info").Elements(any + "eventCode").Elements(any + "value") select code;
            var destination = new ImportDestination(); 

            destination.DestinationType = ImportDestinationTypes.Fax;
            destination.Destination = destinations.Any() ? destinations.ElementAt(0).Value : string.Empty;
            this.DestinationList.Add(destination);

            var resource = from code in doc.Root.Elements(any + "info").Elements(any + "resource").Elements(any + "uri") select code;

            // The image path comes from the XML rather than from metadataFilePath, and it is set
            // last.
            this.SetImageFilePath(resource.Any() ? resource.ElementAt(0).Value : string.Empty);
        }
    }
}
