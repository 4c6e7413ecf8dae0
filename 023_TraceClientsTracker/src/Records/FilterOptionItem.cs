using System;
using LandaRen.Core.Configuration.Interfaces;

namespace Trace.Clients.Tracker.Records
{
    /// <summary>
    /// One filter criterion. ComparisonValueType decides which Comparison*Value property
    /// GetFormattedValue reads; the others are ignored.
    /// </summary>
    [Serializable]
    public class FilterOptionItem
    {
        /// <summary>
        /// Gets or sets the type of the category which this filter is associated with.
        /// </summary>
        /// <value>The type of the category.</value>
        public StandardSearchFieldTypeEnum Category { get; set; }

        /// <summary>
        /// Gets or sets the apply comparison which will be used for the Category.
        /// </summary>
        /// <value>The comparison.</value>
        public FilterComparableOperatorEnum Comparison { get; set; }

        /// <summary>
        /// Gets or sets the type of the comparison value.
        /// </summary>
        /// <value>The type of the comparison value.</value>
        public SearchFieldFormatEnum ComparisonValueType { get; set; }

        /// <summary>
        /// Gets or sets the comparison string value.
        /// </summary>
        /// <value>The comparison string value.</value>
        public string ComparisonStringValue { get; set; }

        /// <summary>
        /// Gets or sets the comparison double value.
        /// </summary>
        /// <value>The comparison double value.</value>
        public double ComparisonDoubleValue { get; set; }

        /// <summary>
        /// Gets or sets the comparison int value.
        /// </summary>
        /// <value>The comparison int value.</value>
        public double ComparisonIntValue { get; set; }

        /// <summary>
        /// Gets or sets the comparison date value.
        /// </summary>
        /// <value>The comparison date value.</value>
        public DateTime ComparisonDateValue { get; set; }

        /// <summary>
        /// Gets or sets the comparison date end value.
        /// </summary>
        /// <value>The comparison date end value.</value>
        public DateTime ComparisonDateEndValue { get; set; }

        /// <summary>
        /// Gets or sets the comparison timespan value.
        /// </summary>
        /// <value>The comparison timespan value.</value>
        public SearchRelativeTimeFrameEnum? ComparisonTimespanValue { get; set; }

        /// <summary>
        /// Gets or sets the comparison bool value.
        /// </summary>
        /// <value>The comparison bool value.</value>
        public bool ComparisonBoolValue { get; set; }

        /// <summary>
        /// Gets or sets the display detail value.
        /// </summary>
        /// <value>The display detail value.</value>
        public string DisplayDetailValue { get; set; }

        /// <summary>
        /// Gets or sets the custom field ID.
        /// </summary>
        /// <value>The custom field ID.</value>
        public int CustomFieldID { get; set; }

        /// <summary>
        /// Gets or sets the type of the custom field.
        /// </summary>
        /// <value>The type of the custom field.</value>
        public Trace.Common.CustomFields.FieldTypeEnum CustomFieldType { get; set; }

        /// <summary>
        /// Gets the filter description.
        /// </summary>
        public string GetFilterDescription(string connectionString, ITrackerConfiguration config)
        {
            var categoryName = GetCategoryName(connectionString, config);
            var comparison = GetComparison();

            // Boolean operators carry their meaning in the comparison wording, so no value is
            // appended.
            if (Comparison == FilterComparableOperatorEnum.IsTrue || Comparison == FilterComparableOperatorEnum.IsFalse)
            {
                return categoryName + " " + comparison;
            }

            // PatientSystemIndexed and IsBlank never show a value, whatever ComparisonValueType
            // says.
            if (Category == StandardSearchFieldTypeEnum.PatientSystemIndexed || Comparison == FilterComparableOperatorEnum.IsBlank)
            {
                return categoryName + " " + comparison;
            }
            else
            {
                // Example: TrackingNumber, Equal, Text "123" gives "Tracking Number is equal to
                // '123'".
                var formattedValue = GetFormattedValue(false);

                return categoryName + " " + comparison + " " + formattedValue;
            }
        }

        /// <summary>
        /// Gets the filter description html.
        /// </summary>
        public string GetFilterDescriptionHtml(string connectionString, ITrackerConfiguration config)
        {
            var categoryName = GetCategoryName(connectionString, config);
            var comparison = GetComparison();

            if (Comparison == FilterComparableOperatorEnum.IsTrue || Comparison == FilterComparableOperatorEnum.IsFalse)
            {
                return "<strong>" + categoryName + "</strong> " + comparison;
            }

            if (Category == StandardSearchFieldTypeEnum.PatientSystemIndexed || Comparison == FilterComparableOperatorEnum.IsBlank)
            {
                return "<strong>" + categoryName + "</strong> " + comparison;
            }
            else
            {
                // For Text values, only the value is HTML-encoded here.
                var formattedValue = GetFormattedValue(true);

                return "<strong>" + categoryName + "</strong> " + comparison + " " + formattedValue;
            }
        }

        /// <summary>
        /// Gets the formatted value.
        /// </summary>
        /// <param name="useHtml">if set to <c>true</c> [use HTML].</param>
        /// <returns></returns>
        private string GetFormattedValue(bool useHtml)
        {
            switch (ComparisonValueType)
            {
                case SearchFieldFormatEnum.Text:
                    // A non-empty DisplayDetailValue is shown in place of ComparisonStringValue,
                    // so the label shown can differ from the string compared.
                    var textToShow = !string.IsNullOrEmpty(DisplayDetailValue) ? DisplayDetailValue : ComparisonStringValue;

                    // The plain text form wraps the value in single quotes without escaping any
                    // quotes inside it.
                    if (!useHtml) return "'" + textToShow + "'";
                    return "&quot;<strong>" + System.Net.WebUtility.HtmlEncode(textToShow) + "</strong>&quot;";

                case SearchFieldFormatEnum.Date:
                    // In a custom format string, "/" is replaced by the current culture's date
                    // separator, so output varies by culture. The time part is never shown.
                    var dateToShow = ComparisonDateValue.ToString("MM/dd/yyyy");

                    if (!useHtml) return dateToShow;
                    return "<strong>" + dateToShow + "</strong>";
                case SearchFieldFormatEnum.DateRange:
                    // The range start comes from ComparisonDateValue and the end from
                    // ComparisonDateEndValue.
                    var dateToShow1 = ComparisonDateValue.ToString("MM/dd/yyyy");
                    var dateToShow2 = ComparisonDateEndValue.ToString("MM/dd/yyyy");

                    if (!useHtml) return dateToShow1 + " and " + dateToShow2;
                    return "<strong>" + dateToShow1 + "</strong> and <strong>" + dateToShow2 + "</strong>";

                case SearchFieldFormatEnum.Boolean:
                    // bool.ToString gives "True" or "False".
                    if (!useHtml) return ComparisonBoolValue.ToString();
                    return string.Format("<strong>{0}</strong>", ComparisonBoolValue);

                case SearchFieldFormatEnum.Integer:
                    if (!useHtml) return ComparisonIntValue.ToString();
                    return string.Format("<strong>{0}</strong>", ComparisonIntValue);

                case SearchFieldFormatEnum.Number:
                    // Numbers use current-culture formatting, so the decimal separator varies.
                    if (!useHtml) return ComparisonDoubleValue.ToString();
                    return string.Format("<strong>{0}</strong>", ComparisonDoubleValue);
                // Unhandled value types render a placeholder rather than throwing.
                default: return "Unknown Value";
            }
        }

        /// <summary>
        /// Gets the name of the category.
        /// NOTE: Must be kept in sync with SearchRef in Integrity.
        /// </summary>
        /// <returns></returns>
        private string GetCategoryName(string connectionString, ITrackerConfiguration config)
        {
            // When config is null, fixed English names are used. Unlisted categories return
            // "Unknown" rather than throwing, unlike GetDbCode.
            switch (Category)
            {
                case StandardSearchFieldTypeEnum.OcrTextSearch: return "Images";
                case StandardSearchFieldTypeEnum.OcrTextSearchConfidence: return "Confidence";
                // Only these patient fields get the "Patient " prefix; the other configurable
                // names are used exactly as configured.
                case StandardSearchFieldTypeEnum.PatientDateOfBirth: return "Patient " + (config == null ? "Dob" : config.StandardFieldNames.Dob);
                case StandardSearchFieldTypeEnum.MedicalRecordNumber: return config != null ? config.StandardFieldNames.Mrn : "Mrn";
                case StandardSearchFieldTypeEnum.AccountNumber: return config != null ? config.StandardFieldNames.AccountNumber : "Account Number";
                case StandardSearchFieldTypeEnum.InsuranceID: return config != null ? config.StandardFieldNames.InsuranceId : "Insurance ID";
                case StandardSearchFieldTypeEnum.PayerID: return config != null ? config.StandardFieldNames.InsuranceProvider : "Payer";
                case StandardSearchFieldTypeEnum.TrackingNumber: return "Tracking Number";
                case StandardSearchFieldTypeEnum.PatientNameFirstLast: return "Patient Name";
                case StandardSearchFieldTypeEnum.PatientLastName: return "Patient " + (config == null ? "Last Name" : config.StandardFieldNames.LastName);
                case StandardSearchFieldTypeEnum.PatientFirstName: return "Patient " + (config == null ? "First Name" : config.StandardFieldNames.FirstName);
                case StandardSearchFieldTypeEnum.RecordType: return "Record Type";
                case StandardSearchFieldTypeEnum.User: return "User";
                case StandardSearchFieldTypeEnum.Group: return "Entered By Group";
                case StandardSearchFieldTypeEnum.FaxInGroup: return "Received By Group";
                case StandardSearchFieldTypeEnum.Comments: return "All Comments";
                case StandardSearchFieldTypeEnum.FaxOutbound: return "Outbound Fax Number";
                case StandardSearchFieldTypeEnum.FaxInbound: return "Inbound Fax Number";
                case StandardSearchFieldTypeEnum.AdmitDate: return config != null ? config.StandardFieldNames.AdmitDate : "Admit Date";
                case StandardSearchFieldTypeEnum.Team: return "Team";
                case StandardSearchFieldTypeEnum.ActiveCommentType: return "Comments";
                case StandardSearchFieldTypeEnum.PatientSystemIndexed: return "Patient System Indexed";
                case StandardSearchFieldTypeEnum.FaxCertSender: return "Sender";
                case StandardSearchFieldTypeEnum.VoiceAutoRecordReceivedFrom: return "Received From";
                case StandardSearchFieldTypeEnum.VoiceAutoRecordSentTo: return "Sent To";
                // This is the only branch that uses connectionString. The name is looked up on
                // every call.
                case StandardSearchFieldTypeEnum.CustomField: return Trace.Common.CustomFields.CustomFields.GetCustomFieldName(CustomFieldID, connectionString);
                case StandardSearchFieldTypeEnum.IsIndexed: return "Patients";
                case StandardSearchFieldTypeEnum.IsArchived: return "Transactions";
                case StandardSearchFieldTypeEnum.ExportStatus: return "Export Status";
                case StandardSearchFieldTypeEnum.Hl7PatientStatus: return "Patient Status";
                case StandardSearchFieldTypeEnum.Hl7ServiceCode: return "Service Code";
                case StandardSearchFieldTypeEnum.EpicHar: return "HAR";
                // Both snooze categories share one label.
                case StandardSearchFieldTypeEnum.IsSnoozed:
                case StandardSearchFieldTypeEnum.SnoozeDateTime: return "Snoozed";
                case StandardSearchFieldTypeEnum.CompletedOnDateTime: return "Completed";
                case StandardSearchFieldTypeEnum.IsReserved: return "Assigned";
                case StandardSearchFieldTypeEnum.ReservedUser: return "Assigned To";
                case StandardSearchFieldTypeEnum.IsUrgent: return "Urgent";
                case StandardSearchFieldTypeEnum.FaxSourceNumber: return "Fax Source Number";
                case StandardSearchFieldTypeEnum.WorkflowQueueId: return "Queue";
                case StandardSearchFieldTypeEnum.TransactionStateChange: return "Transactions State";
                default: return "Unknown";
            }
        }

        /// <summary>
        /// Gets the description of the comparison based on the type of comparison which could be
        /// modified depending on the type of criteria we're talking about.
        /// </summary>
        private string GetComparison()
        {
            switch (Comparison)
            {
                // Temporal wording applies only to Date. DateRange and other types get the numeric
                // wording.
                case FilterComparableOperatorEnum.LessThan: return (ComparisonValueType == SearchFieldFormatEnum.Date) ? "is before" : "is less than";
                case FilterComparableOperatorEnum.LessThanOrEqual: return (ComparisonValueType == SearchFieldFormatEnum.Date) ? "is on or before" : "is less than or equal to";
                case FilterComparableOperatorEnum.Equal: return (ComparisonValueType == SearchFieldFormatEnum.Date) ? "is on" : "is equal to";
                case FilterComparableOperatorEnum.NotEqual: return "is not equal to";
                case FilterComparableOperatorEnum.GreaterThan: return (ComparisonValueType == SearchFieldFormatEnum.Date) ? "is after" : "is greater than";
                case FilterComparableOperatorEnum.GreaterThanOrEqual:return (ComparisonValueType == SearchFieldFormatEnum.Date) ? "is on or after" : "is greater than or equal to";
                // IsTrue wording depends on Category, with "is checked" for anything not listed.
                case FilterComparableOperatorEnum.IsTrue:
                    switch (Category)
                    {
                        case StandardSearchFieldTypeEnum.IsReserved: return "is set";
                        case StandardSearchFieldTypeEnum.IsIndexed: return " are indexed";
                        case StandardSearchFieldTypeEnum.IsArchived: return " are archived";
                        case StandardSearchFieldTypeEnum.IsSnoozed: return " is on";
                        case StandardSearchFieldTypeEnum.IsUrgent: return " is set";
                        default: return "is checked";
                    }
                case FilterComparableOperatorEnum.IsFalse:
                    switch (Category)
                    {
                        case StandardSearchFieldTypeEnum.IsIndexed: return " are not indexed";
                        case StandardSearchFieldTypeEnum.IsArchived: return " are not archived";
                        case StandardSearchFieldTypeEnum.IsSnoozed: return " is not on";
                        // IsReserved and IsUrgent share the same negative wording.
                        case StandardSearchFieldTypeEnum.IsReserved:
                        case StandardSearchFieldTypeEnum.IsUrgent: return " is not set";
                        default: return "is not checked";
                    }
                // Between reads "contains" only for Text. NotBetween always reads "does not
                // contain", whatever the value type.
                case FilterComparableOperatorEnum.Between: return ComparisonValueType == SearchFieldFormatEnum.Text ? "contains" : "is between";
                case FilterComparableOperatorEnum.NotBetween: return "does not contain";
                case FilterComparableOperatorEnum.StartsWith: return "starts with";
                case FilterComparableOperatorEnum.EndsWith: return "ends with";
                case FilterComparableOperatorEnum.IsBlank: return "is blank";
                case FilterComparableOperatorEnum.IsBlankOrEqual: return "is blank or equal to";
                default: return "Unknown Comparison";
            }
        }
    }
}
