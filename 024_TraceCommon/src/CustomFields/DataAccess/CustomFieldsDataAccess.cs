/*
 * Reads and writes custom field definitions in SQL Server through Dapper, along with their
 * dropdown values, team, hospital and department associations, team default values, reporting
 * mappings and urgent-value rules. Most instance methods open their own SqlConnection from the
 * stored connection string and run one stored procedure or text query, so those calls share no
 * state beyond that string. The per-record value readers come in pairs: an instance form that can
 * join a caller's SqlTransaction, and a static form that runs on a caller-owned connection and
 * transaction. Insert and Update are the multi-step writers: each opens one connection and
 * transaction, writes the field row and then its options, associations, team defaults and an audit
 * row, and either commits everything or rolls back and rethrows. Schema probes such as
 * IsDocumentIndexingAvailable and SupportsCustomFieldTeamDefaults decide which procedures and
 * steps those writers use.
 */
using System;
using Dapper;
using System.Configuration;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using LandaRen.Core.Utilities;
using Trace.Common.CustomFields.Models;
using System.Threading.Tasks;

namespace Trace.Common.CustomFields.DataAccess
{
    /// <summary>
    /// Data access for custom fields; instances hold only a connection string, and each public
    /// method call is self-contained unless a transaction or connection is passed in.
    /// </summary>
    public class CustomFieldsDataAccess
    {
        /// <summary>
        /// The supplied string goes through SanitizeConnectionString before it is stored, and every
        /// connection this instance opens uses the stored result.
        /// </summary>
        public CustomFieldsDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }
		/// <summary>
		/// Set once by the constructor and read by every instance method when it creates a new
		/// SqlConnection.
		/// </summary>
		private string ConnectionString { get; set; }

		/// <summary>
		/// Adds one value to a field's dropdown list in its own auto-committed call, outside any
		/// transaction; Insert and Update call the same procedure inside their transactions
		/// instead.
		/// </summary>
		public void AddDropdownListItem(int fieldId, string value)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Execute("Custom.SelectValueItems_Insert", new { fieldId = fieldId, value = value }, commandType: System.Data.CommandType.StoredProcedure);
			}
		}

		/// <summary>
		/// Removes every urgent-value rule for the team. Any exception is discarded, so the caller
		/// gets no signal whether the clear ran.
		/// </summary>
		public void ClearUrgentFieldMappingsForTeam(string teamId)
		{
			try
            {
                using (var conn = new SqlConnection(ConnectionString))
                {
                    conn.Execute("UrgentMapping_ClearValuesForTeamID", new { teamId = teamId }, commandType: System.Data.CommandType.StoredProcedure);
                }
            }
            catch { }
		}

		/// <summary>
		/// Removes the team's customised selection of dropdown items for the field;
		/// SaveCustomizedDropdownItems runs the same procedure before it writes a new selection.
		/// </summary>
		public void DeleteCustomizedDropdownItems(int fieldId, string teamId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Execute("CustomSelectItems_DeleteTeam", new { fieldId = fieldId, teamId = teamId }, commandType: System.Data.CommandType.StoredProcedure);
			}
		}

		/// <summary>
		/// Deletes the urgent rule for one field and team with a parameterised text query against
		/// the fully qualified aldavo.dbo.UrgentMapping table, so it targets that database whatever
		/// the connection's default database is.
		/// </summary>
		public void DeleteUrgentRule(string fieldId, string teamId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
                conn.Execute(@"DELETE FROM [aldavo].[dbo].[UrgentMapping] WHERE FieldID = @fieldId AND TeamID = @teamId", new { fieldId = fieldId, teamId = teamId }, commandType: System.Data.CommandType.Text);
            }
		}

		/// <summary>
		/// Returns every stored dropdown value for the field with no team filter, unlike
		/// GetDropdownListRows, which passes a team id.
		/// </summary>
		public List<CustomFieldDropDownItem> GetAllDropdownListRows( int fieldId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				return conn.Query<CustomFieldDropDownItem>("Custom.GetAllSelectFieldValues", new { fieldId = fieldId }, commandType: System.Data.CommandType.StoredProcedure).ToList();
			}
		}

		/// <summary>
		/// Returns the field's boolean value for one tracking and patient number pair. The result
		/// is null when the procedure returns no row or a null value, and SingleOrDefault throws if
		/// it returns more than one row.
		/// </summary>
		public bool? GetBoolean(int fieldId, int trackingNumber, int patientNumber, SqlTransaction trans = null)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
                // When a transaction is given, the query runs on that transaction's own connection
                // and enlists in it, so it can see rows the caller has written but not yet
                // committed.
                if (trans != null)
                {
                    return trans.Connection.Query<CustomFieldBooleanItem>("Custom.GetBoolValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, trans, true, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.BoolValue;
                }

                return conn.Query<CustomFieldBooleanItem>("Custom.GetBoolValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.BoolValue;
            }
        }

        /// <summary>
        /// Same lookup as the instance GetBoolean, but the caller owns both the connection and the
        /// transaction; this method neither opens nor disposes them, and trans may be null if the
        /// connection is used without one.
        /// </summary>
        public static bool?GetBoolean(int fieldId, int trackingNumber, int patientNumber, SqlConnection conn, SqlTransaction trans)
        {
            return conn.Query<CustomFieldBooleanItem>("Custom.GetBoolValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, trans, true, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.BoolValue;
        }

        /// <summary>
        /// Lists the custom fields assigned to the team, as returned by the confirmation procedure.
        /// </summary>
        public List<CustomFieldsAssignedtem> GetConfirmationFieldListByTeam(string teamId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<CustomFieldsAssignedtem>("Confirmation_GetCustomFieldsByTeam", new { teamId = teamId }, commandType: System.Data.CommandType.StoredProcedure).ToList();
            }
        }

		/// <summary>
		/// Returns the hospital, department and team associations for a field; a null fieldId is
		/// passed through to the procedure as a null parameter.
		/// </summary>
		public List<CustomFieldAssociationItem> GetCustomFieldAssociations( int? fieldId)
		{
			// The schema probe runs first on its own connection; when Custom.FieldMaster has a
			// DocumentIndexingName column, the procedure variant that includes that name is used.
			string sql = this.IsDocumentIndexingAvailable() ? "Custom.FieldMaster_AssociationsWithDocumentIndexingName" : "Custom.FieldMaster_Associations";
			using (var conn = new SqlConnection(ConnectionString))
			{
					return conn.Query<CustomFieldAssociationItem>(
					sql,
					new { FieldID = fieldId },
					commandType: System.Data.CommandType.StoredProcedure).ToList();
			}
		}

		/// <summary>
		/// Lists reporting mappings in ascending MappingTypeID order. Because the join is a LEFT
		/// JOIN and FieldName and FieldID come from FieldMaster, a mapping whose field has no
		/// FieldMaster row comes back with those two columns null.
		/// </summary>
		public List<CustomFieldMapping> GetCustomFieldMappings()
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
                return conn.Query<CustomFieldMapping>(@"
                    SELECT  Reporting.dbo.CustomFieldMapping.MappingTypeID,
                            aldavo.Custom.FieldMaster.FieldName,
                            aldavo.Custom.FieldMaster.FieldID
                    FROM Reporting.dbo.CustomFieldMapping
                    LEFT JOIN aldavo.Custom.FieldMaster
                    ON Reporting.dbo.CustomFieldMapping.FieldID = aldavo.Custom.FieldMaster.FieldID

                    ORDER BY Reporting.dbo.CustomFieldMapping.MappingTypeID asc
                ").ToList();
			}

		}

		/// <summary>
		/// Returns the field's name, or null when the procedure returns no row; extra rows are
		/// ignored by FirstOrDefault.
		/// </summary>
		public string GetCustomFieldName(int fieldId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				return conn.Query<string>("Custom.FieldMaster_GetName",
						new { FieldID = fieldId },
						commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
			}
		}

        /// <summary>
        /// Probes whether the CustomFieldTeamDefaultValues table can be queried. Any exception,
        /// such as a missing table or a failed connection, gives false, so callers treat the
        /// feature as unavailable.
        /// </summary>
        public bool SupportsCustomFieldTeamDefaults()
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                try
                {
                    // Only success matters here; the selected row, or lack of one, is discarded,
                    // so an empty table still returns true.
                    var query = @"select top 1 CustomFieldTeamDefaultValueID from aldavo.dbo.CustomFieldTeamDefaultValues";
                    conn.Query<string>(query, commandType: System.Data.CommandType.Text);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

        }

		/// <summary>
		/// Returns the team's customised dropdown items for the field, optionally inside the
		/// caller's transaction.
		/// </summary>
		public List<CustomFieldDropDownItem> GetCustomizedListRows(int fieldId, string teamId, SqlTransaction trans = null)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
                // With a transaction, the query runs on the transaction's connection so it can see
                // uncommitted changes made under it.
                if (trans != null)
                {
                    return trans.Connection.Query<CustomFieldDropDownItem>("CustomSelectItems_GetCustomValues", new { fieldId = fieldId, teamId = teamId }, trans, true, commandType: System.Data.CommandType.StoredProcedure).ToList();
                }

                return conn.Query<CustomFieldDropDownItem>("CustomSelectItems_GetCustomValues", new { fieldId = fieldId, teamId = teamId }, commandType: System.Data.CommandType.StoredProcedure).ToList();
            }
		}

		/// <summary>
		/// Returns the field's date value for one tracking and patient number pair, or null when
		/// there is no row or no value; more than one row makes SingleOrDefault throw.
		/// </summary>
		public DateTime?GetDate(int fieldId, int trackingNumber, int patientNumber, SqlTransaction trans = null)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
                if (trans != null)
                {
                    return trans.Connection.Query<CustomFieldDateItem>("Custom.GetDateValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, trans, true, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.DateValue;
                }

                return conn.Query<CustomFieldDateItem>("Custom.GetDateValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.DateValue;
            }
		}

		/// <summary>
		/// Caller-owned connection and transaction form of GetDate; nothing here opens or disposes
		/// them.
		/// </summary>
		public static DateTime?GetDate(int fieldId, int trackingNumber, int patientNumber, SqlConnection conn, SqlTransaction trans)
		{
			return conn.Query<CustomFieldDateItem>("Custom.GetDateValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, trans, true, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.DateValue;
		}

		/// <summary>
		/// Returns the selected dropdown text for one tracking and patient number pair, or null
		/// when there is no row; the transaction path behaves as in GetBoolean.
		/// </summary>
		public string GetDropdown(int fieldId, int trackingNumber, int patientNumber, SqlTransaction trans = null)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
                if (trans != null)
                {
                    return trans.Connection.Query<CustomFieldSelectItem>("Custom.GetSelectValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, trans, true, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.SelectValue;
                }

                return conn.Query<CustomFieldSelectItem>("Custom.GetSelectValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.SelectValue;
            }
		}

		/// <summary>
		/// Caller-owned connection and transaction form of GetDropdown.
		/// </summary>
		public static string GetDropdown(int fieldId, int trackingNumber, int patientNumber, SqlConnection conn, SqlTransaction trans)
		{
			return conn.Query<CustomFieldSelectItem>("Custom.GetSelectValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, trans, true, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.SelectValue;
		}

		/// <summary>
		/// Searches a field's dropdown values for a phrase, scoped to a team, with the page size
		/// fixed at 100 rows. The flag only picks which of two procedures runs: the
		/// underscore-named one for full-text search, the Custom-schema one otherwise.
		/// </summary>
		public IEnumerable<CustomFieldDropDownItem> GetDropdownListMatchingSearchPhrase(int fieldId, string searchPhrase, string teamId, bool isFullTextSearch)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
                if (isFullTextSearch)
                {
                    // Dapper buffers results by default, so the rows are fully read before the
                    // using block closes the connection; AsEnumerable only changes the static
                    // type.
                    return conn.Query<CustomFieldDropDownItem>("Custom_GetSelectFieldValuesMatchingSearchPhrase", new { FieldID = fieldId, SearchPhrase = searchPhrase, PageSize = 100, teamId = teamId }, commandType: System.Data.CommandType.StoredProcedure).AsEnumerable();
                }

                return conn.Query<CustomFieldDropDownItem>("Custom.GetSelectFieldValuesMatchingSearchPhrase", new { FieldID = fieldId, SearchPhrase = searchPhrase, PageSize = 100, teamId = teamId }, commandType: System.Data.CommandType.StoredProcedure).AsEnumerable();
            }
		}

        /// <summary>
        /// Asynchronous form of GetDropdownListMatchingSearchPhrase with the same procedure choice
        /// and the fixed page size of 100.
        /// </summary>
        public async Task<IEnumerable<CustomFieldDropDownItem>> GetDropdownListMatchingSearchPhraseAsync(int fieldId, string searchPhrase, string teamId, bool isFullTextSearch)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                if (isFullTextSearch)
                {
                    return (await conn.QueryAsync<CustomFieldDropDownItem>("Custom_GetSelectFieldValuesMatchingSearchPhrase", new { FieldID = fieldId, SearchPhrase = searchPhrase, PageSize = 100, teamId = teamId }, commandType: System.Data.CommandType.StoredProcedure)).AsEnumerable();
                }

                return (await conn.QueryAsync<CustomFieldDropDownItem>("Custom.GetSelectFieldValuesMatchingSearchPhrase", new { FieldID = fieldId, SearchPhrase = searchPhrase, PageSize = 100, teamId = teamId }, commandType: System.Data.CommandType.StoredProcedure)).AsEnumerable();
            }
        }

        /// <summary>
        /// Returns the field's dropdown values for the team. If the call that includes teamId
        /// throws for any reason, it is retried with fieldId alone, so the fallback result has no
        /// team filter.
        /// </summary>
        public List<CustomFieldDropDownItem> GetDropdownListRows(int fieldId, string teamId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				try
				{
					return conn.Query<CustomFieldDropDownItem>("Custom.GetSelectFieldValues", new { fieldId = fieldId, teamId = teamId }, commandType: System.Data.CommandType.StoredProcedure).ToList();
				}
				catch
				{
					// A second exception here is not caught and reaches the caller.
					return conn.Query<CustomFieldDropDownItem>("Custom.GetSelectFieldValues", new { fieldId = fieldId }, commandType: System.Data.CommandType.StoredProcedure).ToList();
				}
			}
		}

		/// <summary>
		/// Lists fields for a user and optionally a team. TeamID is always sent, as a null
		/// parameter when teamId is null.
		/// </summary>
		public List<CustomFieldsAssignedtem> GetFieldList(string userId, string teamId = null)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				return conn.Query<CustomFieldsAssignedtem>(
					"Custom.GetFields",
					new { UserID = userId, TeamID = teamId },
					commandType: System.Data.CommandType.StoredProcedure).ToList();
			}
		}

		/// <summary>
		/// Same procedure, but TeamID is not sent at all, so the procedure's own default for that
		/// parameter applies.
		/// </summary>
		public List<CustomFieldsAssignedtem> GetCustomFieldList(string userId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				return conn.Query<CustomFieldsAssignedtem>(
					"Custom.GetFields",
					new { UserID = userId },
					commandType: System.Data.CommandType.StoredProcedure).ToList();
			}
		}


		/// <summary>
		/// Lists fields for a team with UserID sent as an explicit null.
		/// </summary>
		public List<CustomFieldsAssignedtem> GetCustomFieldListForTeam(string teamId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				// A typed local is used because an anonymous type member cannot be initialised
				// from a bare null.
				string userId = null;
				return conn.Query<CustomFieldsAssignedtem>(
					"Custom.GetFields",
					new { UserID = userId, TeamID = teamId },
					commandType: System.Data.CommandType.StoredProcedure).ToList();
			}
		}

		/// <summary>
		/// Returns the field's numeric value for one tracking and patient number pair, or null when
		/// there is no row or no value; the transaction path behaves as in GetBoolean.
		/// </summary>
		public double?GetNumeric(int fieldId, int trackingNumber, int patientNumber, SqlTransaction trans = null)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
                if (trans != null)
                {
                    return trans.Connection.Query<CustomFieldNumberItem>("Custom.GetNumberValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, trans, true, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.NumberValue;
                }

                return conn.Query<CustomFieldNumberItem>("Custom.GetNumberValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.NumberValue;
            }
        }

        /// <summary>
        /// Caller-owned connection and transaction form of GetNumeric.
        /// </summary>
        public static double?GetNumeric(int fieldId, int trackingNumber, int patientNumber, SqlConnection conn, SqlTransaction trans)
        {
            return conn.Query<CustomFieldNumberItem>("Custom.GetNumberValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, trans, true, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.NumberValue;
        }

        /// <summary>
        /// Loads one field definition by id, or null when no row comes back; SingleOrDefault throws
        /// if the procedure returns several.
        /// </summary>
        public CustomFieldsAssignedtem GetSingleField(int fieldId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				return conn.Query<CustomFieldsAssignedtem>(
				"Confirmation_GetSingleCustomField",
				new { FieldID = fieldId },
				commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault();
			}
		}

		/// <summary>
		/// Transaction-bound form of GetSingleField; the query runs on trans.Connection, so trans
		/// must not be null and its connection must still be open.
		/// </summary>
		public static CustomFieldsAssignedtem GetSingleField(SqlTransaction trans, int fieldId)
		{
			return trans.Connection.Query<CustomFieldsAssignedtem>(
			"Confirmation_GetSingleCustomField",
			new { FieldID = fieldId },
			transaction: trans,
			commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault();
		}

		/// <summary>
		/// Returns the field's text value for one tracking and patient number pair, or null when
		/// there is no row; the transaction path behaves as in GetBoolean.
		/// </summary>
		public string GetText(int fieldId, int trackingNumber, int patientNumber, SqlTransaction trans = null)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
                if (trans != null)
                {
                    return trans.Connection.Query<CustomFieldTextItem>("Custom.GetTextValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, trans, true, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.TextValue;
                }

                return conn.Query<CustomFieldTextItem>("Custom.GetTextValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.TextValue;
            }
        }

		/// <summary>
		/// Caller-owned connection and transaction form of GetText.
		/// </summary>
		public static string GetText(int fieldId, int trackingNumber, int patientNumber, SqlConnection conn, SqlTransaction trans)
		{
			return conn.Query<CustomFieldTextItem>("Custom.GetTextValue", new { fieldId = fieldId, trackingNumber = trackingNumber, patientNumber = patientNumber }, trans, true, commandType: System.Data.CommandType.StoredProcedure).SingleOrDefault()?.TextValue;
		}

		/// <summary>
		/// Lists every urgent mapping. Any failure gives an empty list, so callers cannot tell an
		/// error apart from having no mappings.
		/// </summary>
		public List<UrgentMappingItem> GetUrgentFieldMappings()
		{
			try
            {
                using (var conn = new SqlConnection(ConnectionString))
                {
                    return conn.Query<UrgentMappingItem>("UrgentMapping_GetAllMappings", commandType: System.Data.CommandType.StoredProcedure).ToList();
                }
            }
            catch
            {
                return new List<UrgentMappingItem>();
            }
		}

		/// <summary>
		/// Lists the team's urgent mappings; as in GetUrgentFieldMappings, any failure gives an
		/// empty list.
		/// </summary>
		public List<UrgentMappingTeamItem> GetUrgentFieldMappingsForTeam(string teamId)
		{
			try
			{
				using (var conn = new SqlConnection(ConnectionString))
				{
					return conn.Query<UrgentMappingTeamItem>("UrgentMapping_GetValuesForTeamID", new { teamId = teamId }, commandType: System.Data.CommandType.StoredProcedure).ToList();
				}
			}
			catch
			{
				return new List<UrgentMappingTeamItem>();
			}
		}

		/// <summary>
		/// Asks whether the team has its own dropdown selection for the field. Single requires
		/// exactly one row back from the procedure and throws on zero or several.
		/// </summary>
		public bool HasAnyCustomizedDropdownItems(int fieldId, string teamId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				return conn.Query<bool>("CustomSelectItems_IsTeamSet", new { fieldId = fieldId, teamId = teamId }, commandType: System.Data.CommandType.StoredProcedure).Single();
			}
		}

		/// <summary>
		/// Creates a field and everything attached to it in one transaction on one connection: the
		/// master row, dropdown options, hospital, department and team links, team defaults and,
		/// outside the admin tool, an audit entry. Either all of it commits or the transaction is
		/// rolled back and an InvalidOperationException wraps the cause.
		/// </summary>
		public void Insert(CustomDataItem item)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                using (var trans = conn.BeginTransaction())
                {
                    try
                    {
                        // DynamicParameters is used instead of an anonymous object because the new
                        // FieldID comes back through an output parameter.
                        var p = new DynamicParameters();

                        // The field type enum is converted to its stored form by
                        // CustomFields.ConvertFieldTypeToDb before it is sent as an ANSI string.
                        p.Add("FieldType", CustomFields.ConvertFieldTypeToDb(item.FieldType), System.Data.DbType.AnsiString, System.Data.ParameterDirection.Input);
                        p.Add("FieldName", item.Description, System.Data.DbType.AnsiString, System.Data.ParameterDirection.Input);
                        // A default is written only when HasDefaultValue is set;
                        // ConvertDefaultValue then formats it by field type, and otherwise the
                        // parameter is null.
                        p.Add("DefaultValue", item.HasDefaultValue ? ConvertDefaultValue(item) : null, System.Data.DbType.AnsiString, System.Data.ParameterDirection.Input);
                        p.Add("Required", item.IsRequired, System.Data.DbType.Boolean, System.Data.ParameterDirection.Input);
                        p.Add("RecordType", item.RecordType, System.Data.DbType.AnsiString, System.Data.ParameterDirection.Input);
                        p.Add("SortOrder", item.SortOrder, System.Data.DbType.Int32, System.Data.ParameterDirection.Input);
                        // The schema probe runs on a separate connection, outside this
                        // transaction; when the column exists, the document indexing name always
                        // starts as null on insert.
                        if (IsDocumentIndexingAvailable())
                        {
                            p.Add("DocumentIndexingName", null, System.Data.DbType.String, System.Data.ParameterDirection.Input);
                        }
                        // Output parameter that receives the id of the new FieldMaster row.
                        p.Add("FieldID", null, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
                        
                        // The probe is run a second time to choose the procedure, so the parameter
                        // set and the procedure both follow the same schema check.
                        if (IsDocumentIndexingAvailable())
                        {
                            conn.Execute("Custom.FieldMaster_InsertWithDocumentIndexingName", p, trans, commandType: System.Data.CommandType.StoredProcedure);
                        }
                        else
                        {
                            conn.Execute("Custom.FieldMaster_Insert", p, trans, commandType: System.Data.CommandType.StoredProcedure);
                        }

                        // Read after Execute has completed; every child row below uses this id.
                        var newFieldId = p.Get<int>("FieldID");

                        // Options are written only for Dropdown and LargeList fields with a
                        // non-null option list, one procedure call per string, in list order.
                        if ((item.FieldType == FieldTypeEnum.Dropdown || item.FieldType == FieldTypeEnum.LargeList) && item.DropdownOptions != null)
                        {
                            foreach (var s in item.DropdownOptions)
                            {
                                conn.Execute("Custom.SelectValueItems_Insert", new
                                {
                                    fieldId = newFieldId,
                                    value = s
                                }, trans, commandType: System.Data.CommandType.StoredProcedure);
                            }
                        }

                        // Each hospital id becomes its own link row; a null list skips this step,
                        // and an empty list writes nothing.
                        if (item.HospitalIDList != null)
                        {
                            foreach (var s in item.HospitalIDList)
                            {
                                conn.Execute("Custom.HospitalFields_Insert", new
                                {
                                    fieldId = newFieldId,
                                    hospitalId = s
                                }, trans, commandType: System.Data.CommandType.StoredProcedure);
                            }
                        }

                        if (item.DepartmentIDList != null)
                        {
                            foreach (var s in item.DepartmentIDList)
                            {
                                conn.Execute("Custom.DepartmentFields_Insert", new
                                {
                                    fieldId = newFieldId,
                                    departmentId = s
                                }, trans, commandType: System.Data.CommandType.StoredProcedure);
                            }
                        }

                        // Plain team links are written without an access setting, then TeamAccess
                        // writes further links through the same procedure with one; a team present
                        // in both collections gets two calls.
                        if (item.TeamIDList != null)
                        {
                            foreach (var s in item.TeamIDList)
                            {
                                conn.Execute("Custom.TeamFields_Insert", new
                                {
                                    fieldId = newFieldId,
                                    teamId = s
                                }, trans, commandType: System.Data.CommandType.StoredProcedure);
                            }
                        }

                        // Each TeamAccess key is a team id and its value is passed as
                        // accessSetting.
                        if (item.TeamAccess != null)
                        {
                            foreach (var s in item.TeamAccess.Keys)
                            {
                                conn.Execute("Custom.TeamFields_Insert", new
                                {
                                    fieldId = newFieldId,
                                    teamId = s,
                                    accessSetting = item.TeamAccess[s]
                                }, trans, commandType: System.Data.CommandType.StoredProcedure);
                            }
                        }

                        // Team defaults are written outside the admin tool, or inside it only when
                        // the defaults table can be queried. Example: with IS_ADMIN_TOOL true and
                        // no CustomFieldTeamDefaultValues table, this block is skipped and the
                        // insert still commits.
                        if ((!Change.ToBool(ConfigurationManager.AppSettings["IS_ADMIN_TOOL"]))
                            || (Change.ToBool(ConfigurationManager.AppSettings["IS_ADMIN_TOOL"]) && SupportsCustomFieldTeamDefaults()))
                        {
                            if (item.TeamDefaultValues != null)
                            {
                                foreach (var s in item.TeamDefaultValues.Keys)
                                {
                                    conn.Execute("CustomFieldTeamDefaultValues_Insert", new
                                    {
                                        fieldId = newFieldId,
                                        teamId = s,
                                        defaultValue = item.TeamDefaultValues[s]

                                    }, trans, commandType: System.Data.CommandType.StoredProcedure);
                                }
                            }
                        }

                        // The audit row is written only when the IS_ADMIN_TOOL setting is false;
                        // its remarks embed the new id, description, type and the text from
                        // GetAssociations in an XML fragment.
                        if (!Change.ToBool(ConfigurationManager.AppSettings["IS_ADMIN_TOOL"]))
                        {
                            conn.Execute("Auditing_Insert", new
                            {
                                ApplicationId = (short)121,
                                IsSystemKey = false,
                                UserID = item.UserID,
                                ActionId = (short)1,
                                Remarks = "<Changes><Change group=\"System Change\" /><Notes>" +
                                          $"Inserted Custom Field. Field ID: {newFieldId}; Description: {item.Description}; Field Type: {item.FieldType}; Associations: {GetAssociations(item)}" +
                                          "</Notes></Changes>"
                            }, trans, commandType: System.Data.CommandType.StoredProcedure);
                        }
                        // Nothing above is visible to other connections until this commit.
                        trans.Commit();

                    }
                    catch (Exception ex)
                    {
                        // If there is any errors, rollback
                        trans.Rollback();
                        // The rollback has already run, and the original exception is kept as the
                        // inner exception.
                        throw new System.InvalidOperationException("Error in updating custom field", ex);
                    }
                }
            }

		}

		/// <summary>
		/// Adds a reporting mapping row for the field, with IsDimension taken from
		/// CustomFieldMapping.GetIsDimensionField for the mapping type.
		/// </summary>
		public void InsertCustomFieldMapping(int mappingTypeId, int fieldId)
		{

			// Computed before the connection opens.
			var isDimension = CustomFieldMapping.GetIsDimensionField(mappingTypeId);
			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Execute(@"INSERT INTO Reporting.dbo.CustomFieldMapping (MappingTypeID, FieldID,IsDimension)
Values (@mappingTypeID, @fieldID,@isDimension)
                ", new { mappingTypeID = mappingTypeId, fieldID = fieldId, isDimension = isDimension }, commandType: System.Data.CommandType.Text);
			}


		}

		/// <summary>
		/// Adds one urgent rule for a team, field and value; allowedHours may be null. Exceptions
		/// are discarded, so a failed insert is silent.
		/// </summary>
		public void InsertUrgentFieldMappingForTeam(string teamId, int fieldId, string fieldValue, int? allowedHours)
		{
			try
			{
                using (var conn = new SqlConnection(ConnectionString))
                {
                    conn.Execute("UrgentMapping_InsertValueForTeamID", new
                    {
                        teamId = teamId,
                        fieldId = fieldId,
                        fieldValue = fieldValue,
                        allowedHours = allowedHours
                    }, commandType: System.Data.CommandType.StoredProcedure);
                }
            }
            catch { }
		}

		/// <summary>
		/// Returns true when a dbo.CustomFieldMapping table exists in the connection's current
		/// database; the mapping queries elsewhere name Reporting.dbo explicitly.
		/// </summary>
		public bool IsCustomFieldMappingAvailable()
		{
			string sql = @"
                IF (EXISTS (SELECT *
                 FROM INFORMATION_SCHEMA.TABLES
                 WHERE TABLE_SCHEMA = 'dbo'
                 AND  TABLE_NAME = 'CustomFieldMapping'))
                    SELECT 1
                ELSE
	                SELECT 0";
			using (var conn = new SqlConnection(ConnectionString))
			{
				return conn.Query<bool>(
					sql, commandType: System.Data.CommandType.Text).Single();
			}

		}

		/// <summary>
		/// Returns true when Custom.FieldMaster has a DocumentIndexingName column. Insert, Update
		/// and GetCustomFieldAssociations use this to choose their procedures, and each call
		/// queries the catalog again.
		/// </summary>
		public bool IsDocumentIndexingAvailable()
		{
			string sql = @"
                IF (EXISTS (SELECT *
                 FROM sys.columns
          WHERE Name = N'DocumentIndexingName'
          AND Object_ID = Object_ID(N'Custom.FieldMaster')))
                    SELECT 1
                ELSE
	                SELECT 0";
			using (var conn = new SqlConnection(ConnectionString))
			{
				return conn.Query<bool>(
					sql, commandType: System.Data.CommandType.Text).Single();
			}

		}

		/// <summary>
		/// Returns true when no row exists for the mapping type.
		/// </summary>
		public bool IsMappingEmpty(int mappingTypeId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				var list = conn.Query<string>("select MappingTypeID FROM Reporting.dbo.CustomFieldMapping where MappingTypeID = @MappingTypeID", new { MappingTypeID = mappingTypeId }, commandType: System.Data.CommandType.Text).FirstOrDefault();
				// FirstOrDefault yields null when no row matches, so this returns true; any
				// matching row gives a non-empty value and false.
				return string.IsNullOrEmpty(list);
			}
		}

		/// <summary>
		/// Deletes the mapping row only when both the mapping type and the field id match.
		/// </summary>
		public void RemoveCustomFieldMapping(int mappingTypeId, int fieldId)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				conn.Execute(@"DELETE FROM Reporting.dbo.CustomFieldMapping where
                    MappingTypeID = @mappingTypeID
                    and FieldID = @fieldID
                ", new { mappingTypeID = mappingTypeId, fieldID = fieldId }, commandType: System.Data.CommandType.Text);
			}


		}

		/// <summary>
		/// Replaces the team's customised dropdown selection for a field: the current selection is
		/// deleted, then each posted item is inserted with its list position as the sort order.
		/// These calls run without a shared transaction.
		/// </summary>
		public void SaveCustomizedDropdownItems(int fieldId, string teamId, List<CustomFieldCustomItem> postFields)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				// The delete runs first so items from the old selection do not remain beside the
				// new ones.
				conn.Execute("CustomSelectItems_DeleteTeam", new { fieldId = fieldId, teamId = teamId }, commandType: System.Data.CommandType.StoredProcedure);
                // Sort order follows list position; for three posted items they get 0, 1 and 2.
                var i = 0;
                foreach (var item in postFields)
				{ 
					conn.Execute("CustomSelectItems_InsertField", new
					{
						fieldId = fieldId,
						teamId = teamId,
						selectValueId = item.SelectValueItemId,
                        sortOrder = i
					}, commandType: System.Data.CommandType.StoredProcedure);
                    i++;
				}
			}
		}

		/// <summary>
		/// Sets the visibility of one dropdown value, identified by its text, through a stored
		/// procedure; exceptions are discarded, so failures are silent.
		/// </summary>
		public void SetDropDownVisibility(int fieldId, string fieldText, bool isHiding)
		{
			try
			{
                using (var conn = new SqlConnection(ConnectionString))
                {
                    conn.Execute("Custom.SelectFieldValues_SetVisibility", new
                    {
                        fieldId = fieldId,
                        fieldText = fieldText,
                        showing = isHiding
                    }, commandType: System.Data.CommandType.StoredProcedure);
                }
            }
            catch { }
		}

		/// <summary>
		/// Updates a field in one transaction. It rewrites the master row, appends dropdown
		/// options, deletes and recreates all hospital, department and team links and, where team
		/// defaults are handled, the team default values, then audits outside the admin tool. Any
		/// failure rolls everything back and raises an InvalidOperationException.
		/// </summary>
		public void Update(CustomDataItem item)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                using (var trans = conn.BeginTransaction())
                {
                    try
                    {
                        // The schema probe runs on its own connection; when the column exists, the
                        // procedure variant that also writes item.DocumentIndexingName is used.
                        if (IsDocumentIndexingAvailable())
                        {

                            conn.Execute("Custom.FieldMaster_UpdateWithDocumentIndexingName", new
                            {
                                FieldID = item.FieldID,
                                FieldType = CustomFields.ConvertFieldTypeToDb(item.FieldType),
                                FieldName = item.Description,
                                RecordType = item.RecordType,
                                SortOrder = item.SortOrder,
                                DefaultValue = item.HasDefaultValue ? ConvertDefaultValue(item) : null,
                                Required = item.IsRequired,
                                DocumentIndexingName = item.DocumentIndexingName
                            }, trans, commandType: System.Data.CommandType.StoredProcedure);

                        }
                        else
                        {
                            conn.Execute("Custom.FieldMaster_Update", new
                            {
                                FieldID = item.FieldID,
                                FieldType = CustomFields.ConvertFieldTypeToDb(item.FieldType),
                                FieldName = item.Description,
                                RecordType = item.RecordType,
                                SortOrder = item.SortOrder,
                                DefaultValue = item.HasDefaultValue ? ConvertDefaultValue(item) : null,
                                Required = item.IsRequired,
                            }, trans, commandType: System.Data.CommandType.StoredProcedure);

                        }

                        // Options are appended for Dropdown fields only, and existing option rows
                        // are not deleted here, so each string in DropdownOptions is inserted
                        // again as given.
                        if (item.FieldType == FieldTypeEnum.Dropdown && item.DropdownOptions != null)
                        {
                            foreach (var s in item.DropdownOptions)
                            {
                                conn.Execute("Custom.SelectValueItems_Insert", new
                                {
                                    fieldId = item.FieldID,
                                    value = s
                                }, trans, commandType: System.Data.CommandType.StoredProcedure);
                            }
                        }

                        // remove access for all hospitals, departments and teams
                        conn.Execute("Custom.HospitalFields_Delete", new
                        {
                            fieldId = item.FieldID
                        }, trans, commandType: System.Data.CommandType.StoredProcedure);
                        // Together with the hospital delete above, these deletes clear every link
                        // for the field so the inserts below leave exactly the links in the item.
                        conn.Execute("Custom.DepartmentFields_Delete", new
                        {
                            fieldId = item.FieldID
                        }, trans, commandType: System.Data.CommandType.StoredProcedure);
                        conn.Execute("Custom.TeamFields_Delete", new
                        {
                            fieldId = item.FieldID
                        }, trans, commandType: System.Data.CommandType.StoredProcedure);

                        // Same condition as in Insert: true outside the admin tool, or inside it
                        // when the defaults table can be queried. It is computed once because both
                        // the delete and the reinsert of defaults depend on it.
                        var handleTeamDefaults = (!Change.ToBool(ConfigurationManager.AppSettings["IS_ADMIN_TOOL"]))
                            || (Change.ToBool(ConfigurationManager.AppSettings["IS_ADMIN_TOOL"]) && SupportsCustomFieldTeamDefaults());
                        // Existing defaults are removed only when they will be rewritten below, so
                        // the admin tool without the defaults table never touches them.
                        if (handleTeamDefaults)
                        {
                            conn.Execute("CustomFieldTeamDefaultValues_Delete", new
                            {
                                fieldId = item.FieldID
                            }, trans, commandType: System.Data.CommandType.StoredProcedure);
                        }

                        // Links are recreated from the item; a null list leaves that kind of link
                        // empty after the deletes above.
                        if (item.HospitalIDList != null)
                        {
                            foreach (var s in item.HospitalIDList)
                            {
                                conn.Execute("Custom.HospitalFields_Insert", new
                                {
                                    fieldId = item.FieldID,
                                    hospitalId = s
                                }, trans, commandType: System.Data.CommandType.StoredProcedure);
                            }
                        }

                        if (item.DepartmentIDList != null)
                        {
                            foreach (var s in item.DepartmentIDList)
                            {
                                conn.Execute("Custom.DepartmentFields_Insert", new
                                {
                                    fieldId = item.FieldID,
                                    departmentId = s
                                }, trans, commandType: System.Data.CommandType.StoredProcedure);
                            }
                        }

                        if (item.TeamIDList != null)
                        {
                            foreach (var s in item.TeamIDList)
                            {
                                conn.Execute("Custom.TeamFields_Insert", new
                                {
                                    fieldId = item.FieldID,
                                    teamId = s
                                }, trans, commandType: System.Data.CommandType.StoredProcedure);
                            }
                        }

                        if (item.TeamAccess != null)
                        {
                            foreach (var s in item.TeamAccess.Keys)
                            {
                                conn.Execute("Custom.TeamFields_Insert", new
                                {
                                    fieldId = item.FieldID,
                                    teamId = s,
                                    accessSetting = item.TeamAccess[s]
                                }, trans, commandType: System.Data.CommandType.StoredProcedure);
                            }
                        }

                        // Defaults are rewritten from TeamDefaultValues, one call per team key; a
                        // null dictionary leaves the field with no team defaults once the earlier
                        // delete has run.
                        if (handleTeamDefaults)
                        {
                            if (item.TeamDefaultValues != null)
                            {
                                foreach (var s in item.TeamDefaultValues.Keys)
                                {
                                    conn.Execute("CustomFieldTeamDefaultValues_Insert", new
                                    {
                                        fieldId = item.FieldID,
                                        teamId = s,
                                        defaultValue = item.TeamDefaultValues[s]

                                    }, trans, commandType: System.Data.CommandType.StoredProcedure);
                                }
                            }
                        }

                        // Audit entry with the same fixed application and action ids as Insert,
                        // but with remarks that describe an update.
                        if (!Change.ToBool(ConfigurationManager.AppSettings["IS_ADMIN_TOOL"]))
                        {
                            conn.Execute("Auditing_Insert", new
                            {
                                ApplicationId = (short)121,
                                IsSystemKey = false,
                                UserID = item.UserID,
                                ActionId = (short)1,
                                Remarks = "<Changes><Change group=\"System Change\" /><Notes>" +
                                          $"Updating Custom Field. Field ID: {item.FieldID}; Description: {item.Description}; Field Type: {item.FieldType}; Associations: {GetAssociations(item)}" +
                                          "</Notes></Changes>"
                            }, trans, commandType: System.Data.CommandType.StoredProcedure);
                        }

                        // The deletes and reinserts become visible together only at this commit.
                        trans.Commit();

                    }
                    catch (Exception ex)
                    {
                        // If there is any errors, rollback
                        trans.Rollback();
                        // The rollback has already run, and the cause is kept as the inner
                        // exception.
                        throw new System.InvalidOperationException("Error in updating custom field", ex);
                    }

                }
            }

        }

        /// <summary>
        /// Repoints a mapping type from oldFieldId to fieldId, or inserts it when the type has no
        /// row yet. Example: with no rows for type 5, a row (5, fieldId) is inserted and oldFieldId
        /// is ignored; with rows present but none whose field is oldFieldId, the update changes
        /// nothing.
        /// </summary>
        public void UpdateCustomFieldMapping(int mappingTypeId, int fieldId, int oldFieldId)
		{
			// The emptiness check and the following write use separate connections and are not
			// part of one transaction.
			if (IsMappingEmpty(mappingTypeId))
			{
				InsertCustomFieldMapping(mappingTypeId, fieldId);
			}
			else
			{
				// Only rows that match both the mapping type and the old field id are changed.
				using (var conn = new SqlConnection(ConnectionString))
				{
					conn.Execute(@"
                UPDATE Reporting.dbo.CustomFieldMapping
                set FieldID = @fieldID
                where MappingTypeID = @mappingTypeID
                and FieldID = @oldFieldID
                ", new { mappingTypeID = mappingTypeId, fieldID = fieldId, oldFieldID = oldFieldId }, commandType: System.Data.CommandType.Text);
				}
			}


		}

		/// <summary>
		/// Returns every custom field value recorded for one tracking and patient number pair.
		/// </summary>
		internal List<CustomFieldSummaryItem> GetCustomFieldSummaryData(int trackingNumber, int patientNumber)
		{
			using (var conn = new SqlConnection(ConnectionString))
			{
				return conn.Query<CustomFieldSummaryItem>("Custom_GetFieldValues", new
				{
					TrackingNumber = trackingNumber,
					PatientNumber = patientNumber
				}, commandType: System.Data.CommandType.StoredProcedure).ToList();
			}
		}

		/// <summary>
		/// Formats the item's default value as the string stored in the database, choosing the
		/// source member by field type; any unlisted type throws ArgumentException.
		/// </summary>
		private string ConvertDefaultValue(CustomDataItem item)
        {
            switch (item.FieldType)
            {
                case FieldTypeEnum.Text:
                case FieldTypeEnum.Dropdown:
                case FieldTypeEnum.LargeList:
                    return item.DefaultTextValue;

                case FieldTypeEnum.Number:
                    // Whole numbers are stored without a fraction: 5.0 becomes "5", while 2.5 goes
                    // to the invariant-culture branch and becomes "2.5" with a dot separator.
                    if (NumUtil.IsInteger(item.DefaultNumericValue))
                    {
                        return ((int) item.DefaultNumericValue).ToString();
                    }
                    else
                    {
                        return item.DefaultNumericValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }

                case FieldTypeEnum.Date:
                    // ToShortDateString uses the current thread culture, so the stored format
                    // depends on where the code runs, unlike the DateTime branch.
                    return item.DefaultDateValue.ToShortDateString();

                case FieldTypeEnum.DateTime:
                    // The invariant culture gives a fixed month/day/year and 24-hour time layout
                    // whatever the machine's culture is.
                    return item.DefaultDateValue.ToString(System.Globalization.CultureInfo.InvariantCulture);

                case FieldTypeEnum.Boolean:
                    // A bool formats as "True" or "False".
                    return item.DefaultBoolValue.ToString();

                default:
                    throw new System.ArgumentException("Unexpected custom field type");
            }
        }

        /// <summary>
        /// Builds the associations text for the audit remarks from the hospital and department
        /// lists and the TeamAccess keys; TeamIDList is not included. Example: hospitals 3 and 4,
        /// no departments, and TeamAccess keyed by T1 give "Hospital(s): 3 4 Teams(s): T1 ".
        /// </summary>
        private string GetAssociations(CustomDataItem item)
        {
            var s = new System.Text.StringBuilder();

            if (item.HospitalIDList != null)
            {
                // Each list is written only when non-null, and every id is followed by a space, so
                // the text ends in a trailing space.
                s.Append("Hospital(s): ");
                foreach (var h in item.HospitalIDList)
                {
                    s.Append(h);
                    s.Append(" ");

                }
            }

            if (item.DepartmentIDList != null)
            {
                s.Append("Departments(s): ");
                foreach (var d in item.DepartmentIDList)
                {
                    s.Append(d);
                    s.Append(" ");

                }
            }

            // Teams are taken from the TeamAccess keys, in the dictionary's enumeration order.
            if (item.TeamAccess != null)
            {
                s.Append("Teams(s): ");
                foreach (var t in item.TeamAccess.Keys)
                {
                    s.Append(t);
                    s.Append(" ");
                }
            }

            // Returns an empty string when all three collections are null.
            return s.ToString();
        }

        /// <summary>
        /// Lists every field through the GetAllFields procedure; going by the method name, inactive
        /// fields are included.
        /// </summary>
        public List<CustomFieldsAssignedtem> GetAllCustomFieldsIncludingInactive()
        {
            using (var conn = new SqlConnection(ConnectionString))
            {

                // An empty anonymous object, so no parameters are sent to the procedure.
                var param = new
                {              
                };

                return conn.Query<CustomFieldsAssignedtem>(
                    "[Custom].[GetAllFields]",
                    param: param,
                    commandType: System.Data.CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Combines fields linked to hospitals, departments and teams into one list ordered by
        /// FieldID, with a team default value taking the place of the master default when one
        /// exists.
        /// </summary>
        internal List<CustomFieldsAssignedtem> GetAllCustomFields()
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                // UNION drops rows that are identical across the three selects. The default join
                // uses FieldID alone, so a field with default values for several teams produces
                // one row per default. In the team branch, Required comes from AccessSetting:
                // 'DNR' gives false, 'DR' gives true and any other value gives null; the hospital
                // and department branches return a null RecordType.
                return conn.Query<CustomFieldsAssignedtem>(@"
	SELECT b.FieldID, 
			b.FieldType, 
			b.FieldName, 
			ISNULL(d.DefaultValue, b.DefaultValue) AS 'DefaultValue', 
			b.[Required], NULL as 'RecordType',
			b.SortOrder,
      b.[DocumentIndexingName]
	FROM Custom.HospitalFields AS a
		INNER JOIN Custom.FieldMaster AS b 
			ON a.FieldID = b.FieldID
		LEFT JOIN CustomFieldTeamDefaultValues d 
			ON b.FieldID = d.FieldID
	
	UNION
	
	SELECT b.FieldID, 
			b.FieldType, 
			b.FieldName, 
			ISNULL(d.DefaultValue, b.DefaultValue) AS 'DefaultValue', 
			b.[Required], NULL as 'RecordType',
			b.SortOrder,
      b.[DocumentIndexingName]
	FROM Custom.DepartmentFields AS a
		INNER JOIN Custom.FieldMaster AS b 
			ON a.FieldID = b.FieldID
		LEFT JOIN CustomFieldTeamDefaultValues d 
			ON b.FieldID = d.FieldID
	
	UNION
	
	SELECT b.FieldID, 
			b.FieldType, 
			b.FieldName, 
			ISNULL(d.DefaultValue, b.DefaultValue) AS 'DefaultValue', 
			CASE a.AccessSetting 
				WHEN 'DNR' THEN CAST(0 AS BIT) 
				WHEN 'DR' THEN CAST(1 AS BIT) 
			END AS 'Required', 
			b.RecordType,
			b.SortOrder,
      b.[DocumentIndexingName]
       FROM Custom.TeamFields AS a
			INNER JOIN Custom.FieldMaster AS b 
				ON a.FieldID = b.FieldID
			LEFT JOIN CustomFieldTeamDefaultValues d 
				ON b.FieldID = d.FieldID 

       ORDER BY FieldID",
                    commandType: System.Data.CommandType.Text).ToList();
            }
        }

    }
}
