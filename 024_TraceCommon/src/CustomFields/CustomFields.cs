using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Text;
using System.Web;
using LandaRen.Core;
using LandaRen.Core.Configuration;
using LandaRen.Core.Configuration.DataAccess;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;
using Trace.Common.Core;
using Trace.Common.CustomFields.DataAccess;
using Trace.Common.CustomFields.Models;

namespace Trace.Common.CustomFields
{
    /// <summary>
    /// Handles the operations for custom fields, including the maintenance items
    /// </summary>
    public class CustomFields
    {
        #region Constants

        /// <summary>
        /// Setting name for managing if we should use full text indexing vs LIKE operator
        /// </summary>
        private const string USE_FULL_TEXT_INDEXING_SETTING = "USE_FULL_TEXT_INDEXING";

        /// <summary>
        /// Setting the custom field requirements
        /// 0 = no enforcement of custom field requirements
        /// 1 = enforce custom field requirements
        /// </summary>
        public const string ENABLE_CUSTOM_FIELDS_REQUIREMENTS = "ENABLE_CUSTOM_FIELDS_REQUIREMENTS";

        // field type constants
        public const string ID_BOOL = "Bool";
        public const string ID_DATE = "Date";
        public const string ID_DATETIME = "DateTime";

        public const string ID_LIST = "List";
        public const string ID_NUMBER = "Num";
        public const string ID_TEXT = "Text";
        #endregion Constants

        /// <summary>
        /// Spend 1 min having the custom fields cached
        /// </summary>
        private const int CUSTOM_FIELD_CACHE_TIME_MINUTES = 1;

        /// <summary>
        /// String used for the cache key in determining what fields are available
        /// </summary>
        private const string CUSTOM_FIELD_LISTING = "CUSTOM_FIELD_LISTING";

        /// <summary>
        /// Reference to the Server object whose database the CustomFields are related to
        /// </summary>
        private readonly Server currentServer;

        /// <summary>
        /// Internal variable holding the queued up fields
        /// </summary>
        private List<CustomFieldEntry> internalFieldList = new List<CustomFieldEntry>();

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the CustomFields class.
        /// Custom fields do vary by user depending on the data and custom field configuration.
        /// This will load only the data required for the setting the user was logged in at.
        /// </summary>
        /// <param name="server">Reference to the Server object whose databases this class will interact with</param>
        /// <param name="userId">User login (if passed in will automatically load the list of user fields)</param>
        /// <param name="loadCustomFieldEntries">If true, will also load the custom field entries when userId or teamId is specified</param>
        /// <param name="teamId">Team login (if passed in will automatically load the list of team fields)</param>
        public CustomFields(Server server, string userId = null, bool loadCustomFieldEntries = true, string teamId = null)
        {
            // Exactly one load happens: per user/team when either id is given, every field when
            // neither is, and nothing when loadCustomFieldEntries is false, which leaves the list
            // empty.
            this.currentServer = server;
            if (loadCustomFieldEntries)
            {
                if (userId != null || teamId != null)
                {
                    this.GetCustomFields(userId, teamId);
                }
            }

            // always load the custom field entry list for data maintenance
            if (loadCustomFieldEntries && userId == null && teamId == null)
            {
                // Only reached when no user or team is given, so maintenance screens see every
                // field regardless of assignment.
                this.LoadAllCustomFields();
            }
        } // CustomFields()

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets a copy of the encapsulated internalFieldList
        /// </summary>
        public List<CustomFieldEntry> FieldList => new List<CustomFieldEntry>(internalFieldList);

        #endregion Properties

        #region Methods

        /// <summary>
        /// Converts the custom field type to the viewable version
        /// </summary>
        /// <param name="fieldTypeName">Name of the field.</param>
        /// <returns>Converted name</returns>
        public static FieldTypeEnum ConvertFieldName(string fieldTypeName)
        {
            // Null and empty are both rejected up front so Enum.Parse never sees them.
            if (string.IsNullOrEmpty(fieldTypeName))
            {
                throw new ArgumentNullException("fieldTypeName", "Field type must be valid to convert to enum");
            }

            // Enum.Parse matches member names case-sensitively and throws ArgumentException for a
            // name that is not a FieldTypeEnum member.
            return (FieldTypeEnum)Enum.Parse(typeof(FieldTypeEnum), fieldTypeName);
        } // ConvertFieldName(fieldTypeName)

        /// <summary>
        /// Convert Core CustomField Enum types to a CustomFieldEntry.  Used when the data is loaded manually like Emails
        /// </summary>
        /// <param name="fields">List of CustomField objects to translate to CustomFieldEntry objects</param>
        /// <returns>List of CustomFieldEntry objects with the values loaded</returns>
        public static List<CustomFieldEntry> ConvertCoreCustomFields(List<Trace.Common.Core.CustomField> fields)
        {
            List<CustomFieldEntry> results = new List<CustomFieldEntry>();
            foreach (var customField in fields)
            {
                // Throws for an empty or unknown type code, which aborts the whole conversion
                // rather than skipping the field.
                FieldTypeEnum convertedField = ConvertFieldType(customField.FieldType);

                // translate the actual values to the new type
                CustomFieldEntry entry = new CustomFieldEntry { FieldID = customField.FieldID, FieldType = convertedField };

                switch (convertedField)
                {
                    case FieldTypeEnum.Text:
                        entry.SavedTextValue = customField.ActualValue;
                        entry.IsFieldBlank = string.IsNullOrEmpty(customField.ActualValue);
                        break;

                    case FieldTypeEnum.Dropdown:
                    case FieldTypeEnum.LargeList:
                        entry.SavedDropDownValue = customField.ActualValue;
                        entry.IsFieldBlank = string.IsNullOrEmpty(customField.ActualValue);
                        break;

                    case FieldTypeEnum.Date:
                    case FieldTypeEnum.DateTime:
                        DateTime dateValue;
                        // An unparseable or empty date is stored as null and marked blank instead
                        // of throwing.
                        if (DateTime.TryParse(customField.ActualValue, out dateValue))
                        {
                            entry.SavedDateValue = dateValue;
                        }
                        else
                        {
                            entry.SavedDateValue = null;
                            entry.IsFieldBlank = true;
                        }

                        break;

                    case FieldTypeEnum.Number:
                        double numValue;
                        // Parsing uses the current culture, so decimal separators follow the
                        // thread culture.
                        if (double.TryParse(customField.ActualValue, out numValue))
                        {
                            entry.SavedNumberValue = numValue;
                        }
                        else
                        {
                            entry.SavedNumberValue = null;
                            entry.IsFieldBlank = true;
                        }

                        break;

                    case FieldTypeEnum.Boolean:
                        // bool.Parse accepts only "true" or "false" in any case, with surrounding
                        // white space; any other non-empty text throws.
                        entry.SavedBoolValue = string.IsNullOrEmpty(customField.ActualValue) ? (bool?)null : bool.Parse(customField.ActualValue);
                        entry.IsFieldBlank = string.IsNullOrEmpty(customField.ActualValue);
                        break;
                } // switch

                // Types without a case here, such as Connector, are still added, carrying only
                // FieldID and FieldType.
                results.Add(entry);
            } // foreach

            return results;
        } // ConvertCoreCustomFields(fields)

        /// <summary>
        /// Converts the code for the field type from one or two character codes to a FieldTypeEnum
        /// Meant to be used when loading up data from the code data field record type rows
        /// </summary>
        /// <param name="fieldTypeCode">The field type code to convert</param>
        /// <returns>Converted enum</returns>
        public static FieldTypeEnum ConvertFieldType(string fieldTypeCode)
        {
            if (string.IsNullOrEmpty(fieldTypeCode))
            {
                throw new ArgumentNullException("fieldTypeCode", "Field type must be valid to convert to enum");
            }

            // These one-letter codes must stay in step with ConvertFieldTypeToDb so a value read
            // back maps to the same enum it was saved from.
            switch (fieldTypeCode)
            {
                case "T":
                    return FieldTypeEnum.Text;
                case "A":
                    return FieldTypeEnum.DateTime;
                case "D":
                    return FieldTypeEnum.Date;
                case "B":
                    return FieldTypeEnum.Boolean;
                case "S":
                    return FieldTypeEnum.Dropdown;
                case "N":
                    return FieldTypeEnum.Number;
                case "L":
                    return FieldTypeEnum.LargeList;
                case "C":
                    return FieldTypeEnum.Connector;
                default:
                    throw new ArgumentException("Unexpected field type passed in: " + fieldTypeCode);
            }
        }

        /// <summary>
        /// Convert from an Enum value to the properly exepected value that is put into the database
        /// </summary>
        /// <param name="fieldTypeCode">Converted into character for database lookups</param>
        /// <returns>Converted value</returns>
        public static string ConvertFieldTypeToDb(FieldTypeEnum fieldTypeCode)
        {
            // Mirror of ConvertFieldType; any enum member added without a code here throws instead
            // of writing an unknown code.
            switch (fieldTypeCode)
            {
                case FieldTypeEnum.Text:
                    return "T";
                case FieldTypeEnum.Date:
                    return "D";
                case FieldTypeEnum.DateTime:
                    return "A";
                case FieldTypeEnum.Boolean:
                    return "B";
                case FieldTypeEnum.Dropdown:
                    return "S";
                case FieldTypeEnum.Number:
                    return "N";
                case FieldTypeEnum.LargeList:
                    return "L";
                case FieldTypeEnum.Connector:
                    return "C";
                default:
                    throw new ArgumentException("Unexpected field type passed in: " + fieldTypeCode.ToString());
            } // switch
        }

        /// <summary>
        /// Get the custom field name based on the fieldId
        /// </summary>
        /// <param name="fieldId">Id of the custom field</param>
        /// <param name="connectionString">String specifying connection information for the database</param>
        /// <returns>Name of the custom field specified</returns>
        public static string GetCustomFieldName(int fieldId, string connectionString)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(connectionString);
            return dataAccess.GetCustomFieldName(fieldId);
        } // GetCustomFieldName(fieldId,connectionString)

        /// <summary>
        /// Add a new item to the specified dropdown field's dropdown list.  This uses the main customers' site only (Maintenance only)
        /// </summary>
        /// <param name="fieldId">The field's ID</param>
        /// <param name="value">The value of the new item</param>
        public void AddDropdownListItem(int fieldId, string value)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            dataAccess.AddDropdownListItem(fieldId, value);
        } // AddDropdownListItem(fieldId, value)

        /// <summary>
        /// Clear out the field's 'allowed hours' to fallback from the urgent field mapping
        /// </summary>
        /// <param name="teamId">The login of the team</param>
        public void ClearUrgentFieldMappingsForTeam(string teamId)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            dataAccess.ClearUrgentFieldMappingsForTeam(teamId);
        }

        /// <summary>
        /// Get a list of items for the specified dropdown field's dropdown list (Maintenance only)
        /// </summary>
        /// <param name="fieldId">The field's ID</param>
        /// <returns>List of dropdown list items</returns>
        public List<CustomFieldDropDownItem> GetAllDropdownListRows(int fieldId)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            return dataAccess.GetAllDropdownListRows(fieldId);
        }

        /// <summary>
        /// Gets the list of custom field mappings that link up BKATERM entries to custom fields
        /// </summary>
        /// <returns>List of custom field mappings</returns>
        public List<CustomFieldMapping> GetCustomFieldMappings()
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            return dataAccess.GetCustomFieldMappings();
        } // GetCustomFieldMappings()

        /// <summary>
        /// Get a list of fields that can be used for maintenance
        /// </summary>
        /// <param name="userId">The User ID for limiting what fields are visible to a user</param>
        /// <returns>The list of fields available to maintain.</returns>
        public IEnumerable<CustomFieldEntry> GetCustomFieldList(string userId)
        {
            // The previous contents are discarded, so this replaces whatever the constructor
            // loaded.
            this.internalFieldList.Clear();
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            foreach (CustomFieldsAssignedtem item in dataAccess.GetCustomFieldList(userId))
            {
                CustomFieldEntry entry = new CustomFieldEntry
                {
                    FieldID = item.FieldID,
                    IsRequired = item.Required,
                    Label = item.FieldName,
                    RecordType = item.RecordType,
                    DocumentIndexingName = item.DocumentIndexingName
                };
                entry.SetFieldType(item.FieldType);

                // now handle default values
                if (!string.IsNullOrEmpty(item.DefaultValue))
                {
                    entry.DefaultValue = item.DefaultValue;
                }

                // add it in
                this.internalFieldList.Add(entry);
            } // foreach

            // Returns the internal list itself, so later loads on this instance change what the
            // caller holds.
            return this.internalFieldList;
        } // GetCustomFieldList(userId)

        /// <summary>
        /// Get a list of fields that can be used for analytic reporting
        /// </summary>
        /// <param name="teamId">The Team ID for identifying which team is viewing the report.</param>
        /// <returns>The list of fields available to generate custom field reporting.</returns>
        public IEnumerable<CustomFieldEntry> GetCustomFieldListForTeam(string teamId)
        {
            // Same replacement as GetCustomFieldList, but filtered for the team instead of the
            // user.
            this.internalFieldList.Clear();
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            foreach (CustomFieldsAssignedtem item in dataAccess.GetCustomFieldListForTeam(teamId))
            {
                CustomFieldEntry entry = new CustomFieldEntry
                {
                    FieldID = item.FieldID,
                    IsRequired = item.Required,
                    Label = item.FieldName,
                    RecordType = item.RecordType,
                    DocumentIndexingName = item.DocumentIndexingName
                };
                entry.SetFieldType(item.FieldType);

                // now handle default values
                if (!string.IsNullOrEmpty(item.DefaultValue))
                {
                    entry.DefaultValue = item.DefaultValue;
                }

                // add it in
                this.internalFieldList.Add(entry);
            } // foreach

            // Returns the internal list itself, not a copy.
            return this.internalFieldList;
        } // GetCustomFieldList(teamid)

        /// <summary>
        /// Gets the customized large list rows.  Used for data maintenance.
        /// </summary>
        /// <param name="fieldId">The field identifier.</param>
        /// <param name="teamId">The team identifier.</param>
        /// <returns>List of custom field dropdown item</returns>
        public List<CustomFieldDropDownItem> GetCustomizedLargeListRows(int fieldId, string teamId = null)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            // No search phrase is passed, so every customized row for the field is returned.
            return dataAccess.GetCustomizedListRows(fieldId, teamId, null);
        }

        /// <summary>
        /// Gets the dropdown list rows.  Used for data maintenance.
        /// </summary>
        /// <param name="fieldId">The field identifier.</param>
        /// <param name="teamId">The team identifier.</param>
        /// <returns>List of custom field dropdown items</returns>
        public List<CustomFieldDropDownItem> GetDropdownListRows(int fieldId, string teamId = null)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            return dataAccess.GetDropdownListRows(fieldId, teamId);
        }

        /// <summary>
        /// Gets the field association for use in maintenance or displaying.  Includes information for maintenance also.
        /// </summary>
        /// <param name="fieldId">The field identifier.</param>
        /// <returns>Collection of field association items</returns>
        public List<CustomFieldAssociationItem> GetFormattedFieldAssociation(int? fieldId)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            return dataAccess.GetCustomFieldAssociations(fieldId);
        }

        /// <summary>
        /// Gets a list of all urgent field mappings
        /// </summary>
        /// <returns>List of urgent field mappings</returns>
        public List<UrgentMappingItem> GetUrgentFieldMappings()
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            return dataAccess.GetUrgentFieldMappings();
        }

        /// <summary>
        /// Gets a list of urgent field mappings, but specifically for a team.  Needed to calculate the urgent hours
        /// </summary>
        /// <returns>List of urgent field mappings</returns>
        public List<UrgentMappingTeamItem> GetUrgentFieldMappingsForTeam(string teamId)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            return dataAccess.GetUrgentFieldMappingsForTeam(teamId);
        }

        /// <summary>
        /// Checking that the team doesn't have an altered drop down list of items
        /// </summary>
        /// <param name="fieldId">The field's ID</param>
        /// <param name="teamId">The login of the team</param>
        /// <returns>True, if the team has an altered dropdown item, otherwise false</returns>
        public bool HasAnyCustomizedDropdownItems(int fieldId, string teamId)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            return dataAccess.HasAnyCustomizedDropdownItems(fieldId, teamId);
        }

        /// <summary>
        /// Insert a new custom field
        /// </summary>
        /// <param name="item">Custom field data item to add</param>
        public void Insert(CustomDataItem item)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            dataAccess.Insert(item);
        } // Insert(item)

        /// <summary>
        /// Insert a new urgent field mapping
        /// </summary>
        /// <param name="teamId">The login of the team</param>
        /// <param name="fieldId">Field ID</param>
        /// <param name="fieldValue">Field Value</param>
        /// <param name="allowedHours">The Urgent Hours for the field's value</param>
        public void InsertUrgentFieldMappingForTeam(string teamId, int fieldId, string fieldValue, int? allowedHours)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            dataAccess.InsertUrgentFieldMappingForTeam(teamId, fieldId, fieldValue, allowedHours);
        }

        /// <summary>
        /// Delete an urgent rule
        /// </summary>
        /// <param name="fieldId">The field's ID</param>
        /// <param name="teamId">The login of the team</param>
        public void DeleteUrgentRule(string fieldId, string teamId)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            dataAccess.DeleteUrgentRule(fieldId, teamId);
        }

        /// <summary>
        /// Gets a value indicating whether the setting FIELD_MAPPINGS_AVAILABLE is ON in the MASTER_TASK_QUEUE on the reporting server.
        /// This indicates whether custom fields mapping has run recently, copying data from the reporting server to the main server.
        /// Used for header searching for custom fields.
        /// </summary>
        /// <returns>True, if custom field mappings are avilable, otherwise false</returns>
        public bool IsCustomFieldMappingAvailable()
        {
            // This reads the reporting database, unlike every other call here, which uses the main
            // database.
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.ReportingDB);
            return dataAccess.IsCustomFieldMappingAvailable();
        } // IsCustomFieldMappingAvailable()

        /// <summary>
        /// True if email message document archiving is available, controled by a setting value
        /// </summary>
        /// <returns>True if available, otherwise false</returns>
        public bool IsDocumentIndexingAvailable()
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            return dataAccess.IsDocumentIndexingAvailable();
        } // IsDocumentIndexingAvailable()

        /// <summary>
        /// Performs a large list search.
        /// </summary>
        /// <param name="fieldId">The field identifier.</param>
        /// <param name="searchPhrase">The search phrase.</param>
        /// <param name="teamId">The team identifier.</param>
        /// <returns>Result from the large list search</returns>
        public IEnumerable<CustomFieldDropDownItem> LargeListSearch(int fieldId, string searchPhrase, string teamId = null)
        {
            // if setting is true, then full text indexing is available, so use it instead of the wildcard operator
            TraceConfigurationDataAccess config = new TraceConfigurationDataAccess(this.currentServer.AldavoDb);
            bool useFullTextIndexing = Change.ToBool(config.GetSettingValue(ConfigurationType.TraceCommon, USE_FULL_TEXT_INDEXING_SETTING, "false"), false);
            // The phrase is rewritten only for full-text mode; the LIKE path receives the phrase
            // unchanged. The setting defaults to false when missing.
            string correctSearchPhrase = useFullTextIndexing ? ConvertToFullTextSearchPhrase(searchPhrase) : searchPhrase;

            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            return dataAccess.GetDropdownListMatchingSearchPhrase(fieldId, correctSearchPhrase, teamId, useFullTextIndexing);
        }

        /// <summary>
        /// Async - Performs a large list search.
        /// </summary>
        /// <param name="fieldId">The field identifier.</param>
        /// <param name="searchPhrase">The search phrase.</param>
        /// <param name="teamId">The team identifier.</param>
        /// <returns>Result from the large list search</returns>
        public async Task<IEnumerable<CustomFieldDropDownItem>> LargeListSearchAsync(int fieldId, string searchPhrase, string teamId = null)
        {
            // if setting is true, then full text indexing is available, so use it instead of the wildcard operator
            TraceConfigurationDataAccess config = new TraceConfigurationDataAccess(this.currentServer.AldavoDb);
            bool useFullTextIndexing = Change.ToBool(config.GetSettingValue(ConfigurationType.TraceCommon, USE_FULL_TEXT_INDEXING_SETTING, "false"), false);

            // Same rule as the synchronous search: convert the phrase only when full-text indexing
            // is switched on.
            string correctSearchPhrase = useFullTextIndexing ? ConvertToFullTextSearchPhrase(searchPhrase) : searchPhrase;

            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            return await dataAccess.GetDropdownListMatchingSearchPhraseAsync(fieldId, correctSearchPhrase, teamId, useFullTextIndexing);
        }

        /// <summary>
        /// Loads the custom field data.  After this is done, the values exist in the internalFieldList
        /// </summary>
        /// <param name="trackingNumber">The tracking number.</param>
        /// <param name="patientNumber">The patient number.</param>
        public void LoadCustomFieldData(int trackingNumber, int patientNumber)
        {
            // Each access to FieldList builds a new list, so the count and item are read from
            // fresh copies of internalFieldList on every step.
            for (int x = 0; x < this.FieldList.Count; x++)
            {
                CustomFieldEntry entry = this.FieldList[x];
                // Each field costs its own database call; LoadCustomFieldDataInBatch fetches all
                // values in one call.
                this.SetEntryValue(ref entry, trackingNumber, patientNumber);
            }
        } // LoadCustomFieldData(trackingNumber, patientNumber)

        /// <summary>
        /// Loads up custom field entry data.
        /// </summary>
        /// <param name="customFieldEntries">The field entries to load.</param>
        public void LoadCustomFieldData(Collection<CustomFieldEntry> customFieldEntries)
        {
            // ToDictionary throws if the passed collection holds the same FieldID twice.
            var values = customFieldEntries.ToDictionary(entry => entry.FieldID);
            for (int x = 0; x < this.internalFieldList.Count; x++)
            {
                CustomFieldEntry foundEntry;
                // Fields missing from the passed collection keep whatever values they already had;
                // nothing is cleared.
                if (values.TryGetValue(this.internalFieldList[x].FieldID, out foundEntry))
                {
                    switch (this.internalFieldList[x].FieldType)
                    {
                        case FieldTypeEnum.Text:
                            this.internalFieldList[x].SavedTextValue = foundEntry.SavedTextValue;
                            break;

                        case FieldTypeEnum.Date:
                        case FieldTypeEnum.DateTime:
                            this.internalFieldList[x].SavedDateValue = foundEntry.SavedDateValue;
                            break;

                        case FieldTypeEnum.Boolean:
                            this.internalFieldList[x].SavedBoolValue = foundEntry.SavedBoolValue;
                            break;

                        case FieldTypeEnum.Dropdown:
                        case FieldTypeEnum.LargeList:
                            this.internalFieldList[x].SavedDropDownValue = foundEntry.SavedDropDownValue;
                            break;

                        case FieldTypeEnum.Number:
                            this.internalFieldList[x].SavedNumberValue = foundEntry.SavedNumberValue;
                            break;

                        default:
                            // Any type not listed, such as Connector, throws here when its FieldID
                            // appears in the passed collection.
                            throw new InvalidEnumArgumentException("Unknown custom field type");
                    } // switch 
                } // if
            } // for
        } // LoadCustomFieldData(customFieldEntries)

        /// <summary>
        /// Loads the custom field data in a batch call for the data.  This replaces the FieldList only after the entire data is loaded
        /// intentionally so it doesnt load broken data if there is an exception thrown while accessing the database
        /// </summary>
        /// <param name="trackingNumber">The tracking number.</param>
        /// <param name="patientNumber">The patient number.</param>
        /// <returns>List of Custom Field Entries with a list of filled in answers for the specifed Tracking and patient Number</returns>
        public CustomFieldEntry[] LoadCustomFieldDataInBatch(int trackingNumber, int patientNumber)
        {
            // internal method to clear out the field entry
            void ClearFieldEntry(CustomFieldEntry fieldEntry)
            {
                fieldEntry.SavedBoolValue = null;
                fieldEntry.SavedDateValue = null;
                fieldEntry.SavedTextValue = null;
                fieldEntry.SavedNumberValue = null;
                fieldEntry.SavedDropDownValue = null;
                fieldEntry.IsFieldBlank = true;
            }

            // inernal method to populate a field related to the entry from the database
            void PopulateFieldEntry(CustomFieldEntry fieldEntry, CustomFieldSummaryItem foundItem)
            {
                switch (fieldEntry.FieldType)
                {
                    // A connector holds no value, so it is left cleared and stays marked blank
                    // even when a row exists for it.
                    case FieldTypeEnum.Connector: // nothing is blank, just a flow control for the field entry values
                        break;
                    case FieldTypeEnum.Date:
                    case FieldTypeEnum.DateTime:
                        fieldEntry.SavedDateValue = foundItem.DateValue;
                        fieldEntry.IsFieldBlank = false;
                        break;
                    case FieldTypeEnum.Boolean:
                        fieldEntry.SavedBoolValue = foundItem.BoolValue;
                        fieldEntry.IsFieldBlank = false;
                        break;
                    case FieldTypeEnum.Text:
                    case FieldTypeEnum.Dropdown:
                    case FieldTypeEnum.LargeList:
                        // Text, dropdown and large list share one string column, so both saved
                        // text and dropdown value receive it and callers can read either.
                        fieldEntry.SavedTextValue = foundItem.StringValue;
                        fieldEntry.SavedDropDownValue = foundItem.StringValue;
                        fieldEntry.IsFieldBlank = false;
                        break;
                    case FieldTypeEnum.Number:
                        fieldEntry.SavedNumberValue = foundItem.NumberValue;
                        fieldEntry.IsFieldBlank = false;
                        break;

                } // switch
            } // PopulateFieldEntry(fieldEntry, foundItem)

            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            // The summary data is checked for duplicates before any entry is touched, so a failure
            // here leaves the cached field list as it was.
            List<CustomFieldSummaryItem> customFields = dataAccess.GetCustomFieldSummaryData(trackingNumber, patientNumber);

            // this should never occur, but there's always the one
            Dictionary<int, CustomFieldSummaryItem> foundValues = new Dictionary<int, CustomFieldSummaryItem>();
            foreach (var item in customFields)
            {
                // Each FieldID may appear only once for a tracking/patient pair; a second row is
                // logged and then thrown, rather than silently picking one of the values.
                if (!foundValues.ContainsKey(item.FieldID))
                {
                    foundValues[item.FieldID] = item;
                }
                else
                {
                    // write eventlog
                    Log.LogException(ApplicationEnum.Tracker, "CustomFields.LoadCustomFieldDataInBatch",
                        string.Format("Probably Tracker Error: Error with loading the custom field data.\r\n" +
                                      "Most likely one of the entries of the custom field for the TrackingNumber/PatientNumber combo is duplicated.\r\n" +
                                      "TrackNo: {0}, Patient: {1}, FieldID: {2}", trackingNumber, patientNumber, item.FieldID),
                        trackingNumber,
                        new InvalidOperationException("Duplicate FieldID detected"),
                        TraceEventType.Error);

                    throw new InvalidOperationException($"Duplicate custom field data for FieldID: {item.FieldID}");
                }
            } // foreach

            // deep-copy each entry so the cached list is left untouched
            CustomFieldEntry[] results = new CustomFieldEntry[this.internalFieldList.Count];
            for (int x = 0; x < this.internalFieldList.Count; x++)
            {
                // Entries are deep-copied so the clearing and filling below never alter the field
                // definitions shared through internalFieldList or the cache.
                results[x] = this.internalFieldList[x].DeepCopy();
            }

            // fill up this array from the existing data
            foreach (var fieldEntry in results)
            {
                // Every entry starts blank; only fields with a stored row get a value, so fields
                // with no data come back with IsFieldBlank true.
                ClearFieldEntry(fieldEntry);
                if (foundValues.TryGetValue(fieldEntry.FieldID, out var foundItem))
                {
                    PopulateFieldEntry(fieldEntry, foundItem);
                }
            } // foreach

            return results;
        } // LoadCustomFieldDataInBatch(trackingNumber, patientNumber)

        /// <summary>
        /// Remove an association custom field mapping
        /// </summary>
        /// <param name="mappingTypeId">The mapping's ID</param>
        /// <param name="fieldId">The field's ID</param>
        public void RemoveCustomFieldMapping(int mappingTypeId, int fieldId)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            dataAccess.RemoveCustomFieldMapping(mappingTypeId, fieldId);
        }

        /// <summary>
        /// Saves the custom dropdown list items.
        /// </summary>
        /// <param name="fieldId">The field identifier.</param>
        /// <param name="teamId">The team identifier.</param>
        /// <param name="postFields">The post fields.</param>
        public void SaveCustomDropdownListItems(int fieldId, string teamId, List<CustomFieldCustomItem> postFields)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);

            // clean out the entries for the team of this field
            if (postFields == null || postFields.Count == 0)
            {
                dataAccess.DeleteCustomizedDropdownItems(fieldId, teamId);
            }
            else
            {
                dataAccess.SaveCustomizedDropdownItems(fieldId, teamId, postFields);
            }
        }

        /// <summary>
        /// Sets the visibility of a dropdown item
        /// </summary>
        /// <param name="fieldId">The field's ID</param>
        /// <param name="fieldText">The display text of the item</param>
        /// <param name="isHiding">True if hiding the item, false if unhiding</param>
        public void SetDropDownVisibility(int fieldId, string fieldText, bool isHiding)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            dataAccess.SetDropDownVisibility(fieldId, fieldText, isHiding);
        }

        /// <summary>
        /// Set a pre-configured entry's value
        /// </summary>
        /// <param name="entry">The entry to fill up</param>
        /// <param name="trackingNumber">Relevant tracking number</param>
        /// <param name="patientNumber">Relevant Patient Number</param>
        public void SetEntryValue(ref CustomFieldEntry entry, int trackingNumber, int patientNumber)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            // A missing value marks the entry blank and returns early; a found value leaves
            // IsFieldBlank as it was. Connector and other unlisted types are left untouched.
            switch (entry.FieldType)
            {
                case FieldTypeEnum.Boolean:
                    entry.SavedBoolValue = dataAccess.GetBoolean(entry.FieldID, trackingNumber, patientNumber, (SqlTransaction)null);
                    if (!entry.SavedBoolValue.HasValue)
                    {
                        entry.IsFieldBlank = true;
                        return;
                    }

                    break;
                case FieldTypeEnum.Date:
                case FieldTypeEnum.DateTime:
                    entry.SavedDateValue = dataAccess.GetDate(entry.FieldID, trackingNumber, patientNumber, (SqlTransaction)null);
                    if (!entry.SavedDateValue.HasValue)
                    {
                        entry.IsFieldBlank = true;
                        return;
                    }

                    break;
                case FieldTypeEnum.Dropdown:
                case FieldTypeEnum.LargeList:
                    entry.SavedDropDownValue = dataAccess.GetDropdown(entry.FieldID, trackingNumber, patientNumber, (SqlTransaction)null);
                    if (entry.SavedDropDownValue == null)
                    {
                        entry.IsFieldBlank = true;
                        return;
                    }

                    break;
                case FieldTypeEnum.Number:
                    entry.SavedNumberValue = dataAccess.GetNumeric(entry.FieldID, trackingNumber, patientNumber, (SqlTransaction)null);
                    if (!entry.SavedNumberValue.HasValue)
                    {
                        entry.IsFieldBlank = true;
                        return;
                    }

                    break;
                case FieldTypeEnum.Text:
                    entry.SavedTextValue = dataAccess.GetText(entry.FieldID, trackingNumber, patientNumber, (SqlTransaction)null);
                    if (entry.SavedTextValue == null)
                    {
                        entry.IsFieldBlank = true;
                        return;
                    }

                    break;
            } // switch
        } // SetEntryValue(ref entry,trackingNumber,patientNumber)

        /// <summary>
        /// Update a custom field
        /// </summary>
        /// <param name="item">Custom field data item to update</param>
        public void Update(CustomDataItem item)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            dataAccess.Update(item);
        } // Update(item)

        /// <summary>
        /// Update an association custom field mapping
        /// </summary>
        /// <param name="mappingTypeId">The mapping's ID</param>
        /// <param name="fieldId">The (new) field's ID</param>
        /// <param name="oldFieldId">The (old) field's ID</param>
        public void UpdateCustomFieldMapping(int mappingTypeId, int fieldId, int oldFieldId)
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            dataAccess.UpdateCustomFieldMapping(mappingTypeId, fieldId, oldFieldId);
        }

        // get the fields from the database
        /// <summary>
        /// Gets the custom fields.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="teamId">The team identifier.</param>
        private void GetCustomFields(string userId, string teamId = null)
        {
            // The cache is keyed by user only, so a team-only load (userId null) always reads from
            // the database and is never cached.
            if (HttpContext.Current != null && userId != null && HttpContext.Current.Cache[CUSTOM_FIELD_LISTING + userId] != null)
            {
                // Each entry is copied out of the cache, so later changes to internalFieldList do
                // not alter what other requests read from the cache.
                this.internalFieldList = ((List<CustomFieldEntry>)HttpContext.Current.Cache[CUSTOM_FIELD_LISTING + userId]).Select(e => e.DeepCopy()).ToList();
            }
            else
            {
                CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
                foreach (CustomFieldsAssignedtem item in dataAccess.GetFieldList(userId, teamId))
                {
                    CustomFieldEntry entry = new CustomFieldEntry
                    {
                        FieldID = item.FieldID,
                        IsRequired = item.Required,
                        Label = item.FieldName,
                        RecordType = item.RecordType,
                        DocumentIndexingName = item.DocumentIndexingName
                    };
                    entry.SetFieldType(item.FieldType);

                    // now handle default values
                    if (!string.IsNullOrEmpty(item.DefaultValue))
                    {
                        entry.DefaultValue = item.DefaultValue;
                    }

                    // add it in
                    this.internalFieldList.Add(entry);
                } // foreach

                if (HttpContext.Current != null && userId != null)
                {
                    // Cache.Add does not replace an entry that is already present, and the
                    // absolute expiry is one minute from now with no sliding renewal, so field
                    // changes take up to a minute to show for a user.
                    HttpContext.Current.Cache.Add(
                        CUSTOM_FIELD_LISTING + userId,
                        this.internalFieldList.Select(e => e.DeepCopy()).ToList(),
                        null,
                        DateTime.Now.AddMinutes(CUSTOM_FIELD_CACHE_TIME_MINUTES),
                        System.Web.Caching.Cache.NoSlidingExpiration,
                        System.Web.Caching.CacheItemPriority.Normal,
                        null);
                }
            } // else
        }

        /// <summary>
        /// Gets all fields.
        /// </summary>
        /// <returns>All custom field entries</returns>
        public List<CustomFieldEntry> GetAllFields()
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            // Inactive fields are included, and default values are not copied onto these entries.
            List<CustomFieldsAssignedtem> items = dataAccess.GetAllCustomFieldsIncludingInactive();
            List<CustomFieldEntry> results = new List<CustomFieldEntry>();

            foreach (CustomFieldsAssignedtem item in items)
            {
                CustomFieldEntry entry = new CustomFieldEntry
                {
                    FieldID = item.FieldID,
                    IsRequired = item.Required,
                    Label = item.FieldName,
                    RecordType = item.RecordType,
                    DocumentIndexingName = item.DocumentIndexingName
                };
                entry.SetFieldType(item.FieldType);

                // add it in
                results.Add(entry);
            } // foreach

            // The result is a separate list, so it never touches internalFieldList or the cache.
            return new List<CustomFieldEntry>(results);
        }


        /// <summary>
        /// Convert from the searchPhrase to a valid full-text indexing statement
        /// </summary>
        /// <param name="searchPhrase">Search phrase to convert</param>
        /// <returns>Converted value</returns>
        private static string ConvertToFullTextSearchPhrase(string searchPhrase)
        {
            // Words are split on spaces with empty entries dropped, and each becomes a quoted
            // prefix term joined with AND. For example "red  car" becomes "red*" AND "car*" with
            // quotes kept. A phrase of only spaces yields an empty string.
            string[] searchPhrases = searchPhrase.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // build out the SQL query based on the count of searchPhrase
            StringBuilder result = new StringBuilder();

            for (int x = 0; x < searchPhrases.Length; x++)
            {
                result.Append("\"" + searchPhrases[x] + "*\"");
                if (x < searchPhrases.Length - 1)
                {
                    result.Append(" AND ");
                }
            }

            return result.ToString();
        } // ConvertToFullTextSearchPhrase(searchPhrase)


        /// <summary>
        /// Load up all custom fields regardless of team, user, account, etc
        /// </summary>
        private void LoadAllCustomFields()
        {
            CustomFieldsDataAccess dataAccess = new CustomFieldsDataAccess(this.currentServer.AldavoDb);
            // Appends to the current list rather than replacing it; it is called only from the
            // constructor while the list is still empty.
            foreach (CustomFieldsAssignedtem item in dataAccess.GetAllCustomFields())
            {
                CustomFieldEntry entry = new CustomFieldEntry
                {
                    FieldID = item.FieldID,
                    IsRequired = item.Required,
                    Label = item.FieldName,
                    RecordType = item.RecordType,
                    DocumentIndexingName = item.DocumentIndexingName
                };
                entry.SetFieldType(item.FieldType);

                // now handle default values
                if (!string.IsNullOrEmpty(item.DefaultValue))
                {
                    entry.DefaultValue = item.DefaultValue;
                }

                // add it in
                this.internalFieldList.Add(entry);
            } // foreach
        }

        #endregion Methods
    } // class CustomFields
} // namespace Trace.Common.CustomFields
