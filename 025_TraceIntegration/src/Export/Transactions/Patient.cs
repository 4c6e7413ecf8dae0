/*
 * Builds the XML export document for one patient transaction, and loads the patient record that
 * feeds it. GetData uses PatientDataAccess on the current server's database to return a
 * TransferPatientInfoItem. ConvertToXml turns that item into a PatientData/Transaction tree: each
 * transaction, admit and birth date appears in seven formats, along with output-document details
 * and a tracker view link. It then appends one element per custom field and returns the result as
 * an XmlDocument. Both methods read the server and export configuration fixed at construction;
 * otherwise no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Trace.Common.CustomFields;
using Trace.Integration.Export.Transactions.DataAccess;
using LandaRen.Core;
using LandaRen.Core.Configuration.Interfaces;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using StringExtensions = LandaRen.Core.Utilities.StringExtensions;

namespace Trace.Integration.Export.Transactions
{
    /// <summary>
    /// An instance is bound to one server and one export configuration. GetData uses the server's
    /// database and the configuration's output mode; ConvertToXml uses the configuration's tracker
    /// host name.
    /// </summary>
    public class Patient
    {
        #region Business Tier

        #region Patient Class Constructors

        /// <summary>
        /// Both arguments are stored without null checks, so a null value only fails later, when
        /// GetData or ConvertToXml dereferences it.
        /// </summary>
        public Patient(Server currentServer, IExportConfiguration config)
        {
            this.CurrentServer = currentServer;
            this.Config = config;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read by ConvertToXml for the tracker host name and by GetData to choose between the
        /// full-info and filtered queries.
        /// </summary>
        private IExportConfiguration Config { get; }

        /// <summary>
        /// Supplies the AldavoDb connection that GetData hands to PatientDataAccess and the server
        /// passed to the CustomFields helper.
        /// </summary>
        private Server CurrentServer { get; }

        #endregion

        #region Data Tasks

        /// <summary>
        /// The output document name, path and page count are written verbatim as element text. When
        /// omitDocTypeNode is true, the DocumentType element is left out; nothing else in the
        /// layout changes.
        /// </summary>
        public XmlDocument ConvertToXml(TransferPatientInfoItem patientInfo, string outputDocName, string outputDocumentPath, string outputDocumentPageCount, bool omitDocTypeNode)
        {
            // The host name and the formatted path are joined with no separator, so tracking
            // number 123 gives the host name followed by the URLPATH text ending in
            // trackingnumber=123.
            var viewUrl = this.Config.TrackerHostName + string.Format(URLPATH, patientInfo.TrackingNumber);

            // Declared outside the try so the custom-field step and the final conversion can use
            // it; if building fails, the exception is rethrown, so doc is never null past this
            // block.
            XDocument doc = null;

            try
            {
                // The two trees are element-for-element the same, except that only the else branch
                // inserts DocumentType between OutputDocumentPageCount and TrackerViewLink; a new
                // element must be added to both branches to appear in either mode.
                if(omitDocTypeNode)
                {
                    // Appending string.Empty turns a null string property into an empty element. A
                    // null PatientNumber gives an element with no content, and a missing AdmitDate
                    // or PatientDob gives an empty string in all seven variants. TransactionID
                    // repeats the tracking number already carried by the TrackingNumber attribute.
                    doc = new XDocument(
                       new XElement("PatientData",
                                    new XElement("Transaction",
                                                 new XAttribute("TrackingNumber", patientInfo.TrackingNumber.ToString()),
                                                 new XElement("TransferQueueID", patientInfo.TransferQueueID.ToString()),
                                                 new XElement("TransactionID", patientInfo.TrackingNumber.ToString()),
                                                 new XElement("TransactionDate", patientInfo.TransactionDate.ToString(DATE_FORMAT1)),
                                                 new XElement("TransactionDate2", patientInfo.TransactionDate.ToString(DATE_FORMAT2)),
                                                 new XElement("TransactionDate3", patientInfo.TransactionDate.ToString(DATE_FORMAT3)),
                                                 new XElement("TransactionDate4", patientInfo.TransactionDate.ToString(DATE_FORMAT4)),
                                                 new XElement("TransactionDate5", patientInfo.TransactionDate.ToString(DATE_FORMAT5)),
                                                 new XElement("TransactionDate6", patientInfo.TransactionDate.ToString(DATE_FORMAT6)),
                                                 new XElement("TransactionDate7", patientInfo.TransactionDate.ToString(DATE_FORMAT7)),
                                                 new XElement("TransactionTeamID", patientInfo.TransactionTeamID),
                                                 new XElement("PatientNumber", patientInfo.PatientNumber?.ToString()),
                                                 new XElement("PatientID", patientInfo.PatientID + string.Empty),
                                                 new XElement("PatientAccountNumber", patientInfo.PatientAccountNumber + string.Empty),
                                                 new XElement("AdmitDate", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT1)),
                                                 new XElement("AdmitDate2", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT2)),
                                                 new XElement("AdmitDate3", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT3)),
                                                 new XElement("AdmitDate4", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT4)),
                                                 new XElement("AdmitDate5", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT5)),
                                                 new XElement("AdmitDate6", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT6)),
                                                 new XElement("AdmitDate7", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT7)),
                                                 new XElement("InsuranceCompanyName", patientInfo.InsuranceCompanyName + string.Empty),
                                                 new XElement("PolicyNumber", patientInfo.PolicyNumber + string.Empty),
                                                 new XElement("PatientName", patientInfo.PatientName + string.Empty),
                                                 new XElement("PatientFirstName", patientInfo.PatientFirstName + string.Empty),
                                                 new XElement("PatientLastName", patientInfo.PatientLastName + string.Empty),
                                                 new XElement("MedicalRecordNumber", patientInfo.MedicalRecordNumber + string.Empty),
                                                 new XElement("PatientDob", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT1)),
                                                 new XElement("PatientDob2", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT2)),
                                                 new XElement("PatientDob3", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT3)),
                                                 new XElement("PatientDob4", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT4)),
                                                 new XElement("PatientDob5", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT5)),
                                                 new XElement("PatientDob6", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT6)),
                                                 new XElement("PatientDob7", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT7)),
                                                 new XElement("HospitalSiteID", patientInfo.HospitalSiteID + string.Empty),
                                                 new XElement("OutputDocumentName", outputDocName),
                                                 new XElement("OutputDocumentPath", outputDocumentPath),
                                                 new XElement("OutputDocumentPageCount", outputDocumentPageCount),
                                                 new XElement("TrackerViewLink", viewUrl))));
                }
                else
                {
                    // Same layout as the branch above plus DocumentType, whose null DocType
                    // becomes empty text through the string.Empty concatenation.
                    doc = new XDocument(
                       new XElement("PatientData",
                                    new XElement("Transaction",
                                                 new XAttribute("TrackingNumber", patientInfo.TrackingNumber.ToString()),
                                                 new XElement("TransferQueueID", patientInfo.TransferQueueID.ToString()),
                                                 new XElement("TransactionID", patientInfo.TrackingNumber.ToString()),
                                                 new XElement("TransactionDate", patientInfo.TransactionDate.ToString(DATE_FORMAT1)),
                                                 new XElement("TransactionDate2", patientInfo.TransactionDate.ToString(DATE_FORMAT2)),
                                                 new XElement("TransactionDate3", patientInfo.TransactionDate.ToString(DATE_FORMAT3)),
                                                 new XElement("TransactionDate4", patientInfo.TransactionDate.ToString(DATE_FORMAT4)),
                                                 new XElement("TransactionDate5", patientInfo.TransactionDate.ToString(DATE_FORMAT5)),
                                                 new XElement("TransactionDate6", patientInfo.TransactionDate.ToString(DATE_FORMAT6)),
                                                 new XElement("TransactionDate7", patientInfo.TransactionDate.ToString(DATE_FORMAT7)),
                                                 new XElement("TransactionTeamID", patientInfo.TransactionTeamID),
                                                 new XElement("PatientNumber", patientInfo.PatientNumber?.ToString()),
                                                 new XElement("PatientID", patientInfo.PatientID + string.Empty),
                                                 new XElement("PatientAccountNumber", patientInfo.PatientAccountNumber + string.Empty),
                                                 new XElement("AdmitDate", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT1)),
                                                 new XElement("AdmitDate2", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT2)),
                                                 new XElement("AdmitDate3", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT3)),
                                                 new XElement("AdmitDate4", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT4)),
                                                 new XElement("AdmitDate5", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT5)),
                                                 new XElement("AdmitDate6", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT6)),
                                                 new XElement("AdmitDate7", !patientInfo.AdmitDate.HasValue ? string.Empty : patientInfo.AdmitDate.Value.ToString(DATE_FORMAT7)),
                                                 new XElement("InsuranceCompanyName", patientInfo.InsuranceCompanyName + string.Empty),
                                                 new XElement("PolicyNumber", patientInfo.PolicyNumber + string.Empty),
                                                 new XElement("PatientName", patientInfo.PatientName + string.Empty),
                                                 new XElement("PatientFirstName", patientInfo.PatientFirstName + string.Empty),
                                                 new XElement("PatientLastName", patientInfo.PatientLastName + string.Empty),
                                                 new XElement("MedicalRecordNumber", patientInfo.MedicalRecordNumber + string.Empty),
                                                 new XElement("PatientDob", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT1)),
                                                 new XElement("PatientDob2", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT2)),
                                                 new XElement("PatientDob3", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT3)),
                                                 new XElement("PatientDob4", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT4)),
                                                 new XElement("PatientDob5", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT5)),
                                                 new XElement("PatientDob6", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT6)),
                                                 new XElement("PatientDob7", !patientInfo.PatientDob.HasValue ? string.Empty : patientInfo.PatientDob.Value.ToString(DATE_FORMAT7)),
                                                 new XElement("HospitalSiteID", patientInfo.HospitalSiteID + string.Empty),
                                                 new XElement("OutputDocumentName", outputDocName),
                                                 new XElement("OutputDocumentPath", outputDocumentPath),
                                                 new XElement("OutputDocumentPageCount", outputDocumentPageCount),
                                                 new XElement("DocumentType", patientInfo.DocType + string.Empty),
                                                 new XElement("TrackerViewLink", viewUrl))));
                }
            }
            catch (Exception ex)
            {
                // Logs the tracking number with the exception before rethrowing, so the failing
                // transaction can be identified from the log entry that precedes the caller's own
                // error.
                Log.LogException(ApplicationEnum.Application, "Transactions.Patient.ConvertToXml", $"Error creating xml for {patientInfo.TrackingNumber}. Next error in log will be a bubble up one from this.", ex, TraceEventType.Error);

                // A bare throw keeps the original stack trace, unlike throw ex.
                throw;
            }

            // Add custom fields to the transaction element.
            try
            {
                // A null collection skips the step entirely, and an empty one adds nothing; the
                // document then ends at TrackerViewLink or DocumentType.
                if (patientInfo.CustomFields != null)
                {
                    // Collects every label already written in this call, suffixed or not, so
                    // repeated labels can be told apart.
                    var fieldsAdded = new List<string>();

                    foreach (var fieldEntry in patientInfo.CustomFields)
                    {
                        // After the extension method runs, every space is removed, so a label of
                        // "Admit Source" becomes "AdmitSource" as an element name.
                        var fieldLabel = fieldEntry.Label.RemoveInvalidXmlElementNameChars().Replace(" ", string.Empty);

                        // The check is case-sensitive string equality. Two fields labelled "Ward",
                        // the second with FieldID 42, produce <Ward> and then <Ward_42>; each
                        // later repeat gets its own id suffix.
                        if (fieldsAdded.Contains(fieldLabel))
                        {
                            fieldLabel = fieldLabel + "_" + fieldEntry.FieldID;
                        }

                        // The final name is recorded, so a suffixed name also counts as taken for
                        // later entries.
                        fieldsAdded.Add(fieldLabel);

                        // Conversion depends on the field's type; see GetCustomFieldValue.
                        var fieldValue = GetCustomFieldValue(fieldEntry);
                        // If the cleaned label is not a valid XML name (an empty string, for
                        // example), this constructor throws; the exception is then logged and
                        // rethrown by the catch below.
                        var element = new XElement(fieldLabel, fieldValue);
                        // The field id is kept as an attribute on every custom element, whether or
                        // not its name was suffixed.
                        element.SetAttributeValue("fieldId", fieldEntry.FieldID);

                        // Both branches above create exactly one Transaction element, so the
                        // lookup finds it and each custom field is appended after the fixed
                        // elements, in collection order.
                        doc.Descendants("Transaction").FirstOrDefault()?.Add(element);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged separately from the build failure so the log shows whether the fixed
                // elements or the custom fields caused the error.
                Log.LogException(ApplicationEnum.Application, "Transactions.Patient.ConvertToXml",
                                 $"Error adding custom fields xml for {patientInfo.TrackingNumber}. Next error in log will be a bubble up one from this.", ex,
                                 TraceEventType.Error);

                throw;
            }

            // The LINQ to XML tree is copied into the DOM-based XmlDocument that callers receive,
            // by streaming it through a reader.
            var result = new XmlDocument();
            // The using block disposes the reader once the load finishes.
            using (var reader = doc.CreateReader())
                result.Load(reader);

            return result;
        }

        /// <summary>
        /// Returns one patient record for the tracking and patient number pair. In the
        /// output-XML-only mode docTypeId and docTypeFieldType are ignored; otherwise they filter
        /// the query, and null is returned when no row matches.
        /// </summary>
        public TransferPatientInfoItem GetData(int trackingNumber, int patientNumber, int? docTypeId, FieldTypeEnum? docTypeFieldType)
        {
            // The tracking number is passed as its own argument as well as in the message text.
            Log.LogDetail(ApplicationEnum.Application, "Patient.GetData", $"Getting patient data for {trackingNumber} and patient {patientNumber}", trackingNumber, TraceEventType.Information);

            // A new data-access object is created on each call over the current server's AldavoDb.
            var dac = new PatientDataAccess(this.CurrentServer.AldavoDb);
            // This branch returns the full record with custom fields loaded; the filtered branch
            // returns the item as the data layer built it and assigns no custom fields here.
            if (this.Config.IsOutputXmlFileOnly)
            {
                var result = dac.GetFullPatientInfo(trackingNumber, patientNumber);
                // This helper is used here only to load the custom-field values for this tracking
                // and patient number pair; ConvertToXml later writes them as extra elements under
                // Transaction.
                var customFieldUtil = new CustomFields(this.CurrentServer, null, true, null);
                // Overwrites whatever CustomFields value the data layer set on the result.
                result.CustomFields = customFieldUtil.LoadCustomFieldDataInBatch(trackingNumber, patientNumber);

                return result;
            }

            // The query can return several rows; the count is logged, but only the first row is
            // returned.
            var patientInfo = dac.GetPatientInfo(trackingNumber, patientNumber, docTypeId, docTypeFieldType);
            Log.LogDetail(ApplicationEnum.Application, "Patient.GetData", $"Retrieved [{patientInfo.Count}] patient records", trackingNumber, TraceEventType.Information);

            return patientInfo.FirstOrDefault();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Turns a custom field's saved value into element text based on FieldType. CheckBox, date
        /// and number values use ToString() with no format or provider, so they follow the current
        /// culture's default format rather than the fixed DATE_FORMAT patterns used for the
        /// standard dates.
        /// </summary>
        private string GetCustomFieldValue(CustomFieldEntry fieldEntry)
        {
            switch (fieldEntry.FieldType)
            {
                case FieldTypeEnum.CheckBox:
                    return fieldEntry.SavedBoolValue.ToString();
                case FieldTypeEnum.CalendarDate:
                case FieldTypeEnum.CalendarDateTime:
                    // Plain date fields and date-time fields share the same ToString() call, so
                    // both carry the time portion in the output.
                    return fieldEntry.SavedDateValue.ToString();
                case FieldTypeEnum.Number:
                    return fieldEntry.SavedNumberValue.ToString();
                case FieldTypeEnum.DropDown:
                case FieldTypeEnum.Text:
                case FieldTypeEnum.RichEditor:
                    // DropDown, Text and RichEditor all store their value as text and return it
                    // unchanged; a null value later becomes an empty element.
                    return fieldEntry.SavedTextValue;
                default:
                    // Any other field type yields an empty element rather than an error, while its
                    // name and fieldId attribute are still written.
                    return string.Empty;
            }
        }

        #endregion

        #endregion

        #region Constant and Data Structures

        /// <summary>
        /// Month, day and four-digit year with no separators, then a space and the 24-hour time
        /// without colons, so 14:07:09 is written as 140709.
        /// </summary>
        private const string DATE_FORMAT1 = "MMddyyyy HHmmss";

        /// <summary>
        /// Same parts as DATE_FORMAT1 but year first, so string order matches chronological order.
        /// </summary>
        private const string DATE_FORMAT2 = "yyyyMMdd HHmmss";

        /// <summary>
        /// The "/" and ":" in these patterns are replaced by the current culture's date and time
        /// separators, because ToString(format) is called without a format provider.
        /// </summary>
        private const string DATE_FORMAT3 = "MM/dd/yyyy HH:mm:ss";

        /// <summary>
        /// Twelve-hour clock with the culture's AM/PM designator, so 14:07:09 becomes 02:07:09
        /// followed by the PM text.
        /// </summary>
        private const string DATE_FORMAT4 = "MM/dd/yyyy hh:mm:ss tt";

        /// <summary>
        /// Date only; any time of day is dropped from the variants built with this pattern.
        /// </summary>
        private const string DATE_FORMAT5 = "MM/dd/yyyy";

        /// <summary>
        /// Year-first date with no separators or time.
        /// </summary>
        private const string DATE_FORMAT6 = "yyyyMMdd";

        /// <summary>
        /// Month-first date with no separators or time.
        /// </summary>
        private const string DATE_FORMAT7 = "MMddyyyy";

        /// <summary>
        /// The {0} placeholder is filled with the tracking number, and the result is appended
        /// straight after Config.TrackerHostName.
        /// </summary>
        private const string URLPATH = "/trackerdotnet/Utilities/View.aspx?trackingnumber={0}";

        #endregion
    }
}
