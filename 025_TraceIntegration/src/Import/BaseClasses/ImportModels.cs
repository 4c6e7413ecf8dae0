using System;
using System.Collections.Generic;
using Trace.Common.Transactions.Faxes;

namespace Trace.Integration.Import.BaseClasses
{
    /// <summary>
    /// Kind of the imported image, taken from its file extension.
    /// </summary>
    public enum ImportImageFileTypes
    {
        NotSupported,
        PDF,
        TIFF,
        CCA,
        AV
    }

    public enum ImportDestinationTypes
    {
        Fax,
        Email
    }

    public enum ImportNotificationRecipientTypes
    {
        User,
        Department,
        SecurityGroup
    }

    /// <summary>
    /// A fax number or email address the imported document is sent on to.
    /// </summary>
    public class ImportDestination
    {
        public string Destination { get; set; }
        public ImportDestinationTypes DestinationType { get; set; }
        public FaxCoverSheet Coversheet { get; set; }
    }

    /// <summary>
    /// A user, department or security group told about the imported document.
    /// </summary>
    public class ImportNotificationRecipient
    {
        public string NotificationRecipientID { get; set; }
        public ImportNotificationRecipientTypes NotificationRecipientType { get; set; }
    }

    /// <summary>
    /// A patient named in the metadata, with custom field values in FieldList.
    /// </summary>
    public class ImportPatient
    {
        public string PrimaryPatientID { get; set; }
        public string AccountNumber { get; set; }
        public string MedicalRecordNumber { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime DOB { get; set; }
        public List<ImportPatientField> FieldList { get; } = new List<ImportPatientField>();
    }

    public class ImportPatientField
    {
        public int FieldID { get; set; }
        public string FieldName { get; set; }
        public string FieldValue { get; set; }
    }
}
