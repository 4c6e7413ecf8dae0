/*
 * Runs record searches and related lookups against SQL Server through Dapper, opening and
 * disposing a new SqlConnection in each public call. The main search has two forms. In the
 * two-phase form, SetupAdvancedSearchTwoQueryTracker writes the matching tracking numbers for one
 * trace user into Tracker_SearchResults, and GetUnifiedSearchResultsQuery2 later reads that table
 * back with custom-field columns joined on. In the single-query form, GetRecordsSingleQuery feeds
 * the search select straight into the worklist select in one batch. The only shared state is the
 * connection string and configuration set by the constructor. Within one trace user, the setup
 * call must finish before the matching read.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Trace.Clients.Tracker.Records.Models;
using LandaRen.Core;
using LandaRen.Core.Utilities;
using Trace.Clients.Helpers;
using LandaRen.Core.Configuration.Interfaces;
using Trace.Clients.Tracker.Records.Helpers;

namespace Trace.Clients.Tracker.Records.DataAccess
{
    /// <summary>
    /// Keeps no mutable state of its own; every method builds its SQL and parameters from its
    /// arguments, the two read-only properties and the static helpers it calls.
    /// </summary>
    public class SearchDataAccess
    {
        /// <summary>
        /// The connection string is run through SanitizeConnectionString once here and reused by
        /// every later call. The configuration object is kept and read on each call that needs the
        /// time-zone offset or search options.
        /// </summary>
        public SearchDataAccess(string connection, ITrackerConfiguration config)
        {
            this.ConnectionString = connection.SanitizeConnectionString();
            this.Config = config;
        }

        private string ConnectionString { get; }
        private ITrackerConfiguration Config { get; }

        /// <summary>
        /// Computes the cutoff as local midnight today minus FailedFaxCheckDaysBack days, using
        /// server time with no time-zone offset. For example, a setting of 3 gives midnight three
        /// days ago. The stored procedure's result is not read.
        /// </summary>
        public void SetupSearchResultsForFailedFaxes(string userId)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("FailedFaxList_SetBaseSearch",
                    new { FailedSearchTime = DateTime.Today.AddDays(-1 * Config.FailedFaxCheckDaysBack), UserId = userId },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Single() throws when the procedure returns no rows or more than one row, so the
        /// procedure must yield exactly one boolean row.
        /// </summary>
        internal bool HasPermissionsInWorklist(int traceUserId, int trackingNumber)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<bool>("Tracker_SearchResults_HasAccess",
                    new { TraceUserId = traceUserId, TrackingNumber = trackingNumber },
                    buffered: true,
                    commandType: CommandType.StoredProcedure).Single();
            }
        }

        /// <summary>
        /// Runs search and display in one round trip. The search select is wrapped in parentheses
        /// and passed to GetUnifiedSearchString where a table name would go, so the worklist select
        /// reads the matches directly instead of Tracker_SearchResults. Nothing is written to that
        /// table here.
        /// </summary>
        public DataTable GetRecordsSingleQuery(SearchQuery searchParams, 
            int traceUserId, bool isAscendingSort, int? timezoneOffset, int? trackingNumber)
        {
            // The date range is computed first, but it is only added to the parameters after the
            // SQL text exists. This order works because values are bound when the command runs.
            SearchDateRange dates = ProcessSearchDateRange(searchParams);
            SearchParameterHelper queryParameters = new SearchParameterHelper();
            // The where-clause builder and the base-select builder both register their own
            // parameters in the same helper instance. The dictionary must therefore be read only
            // after both have run and the global parameters below are added.
            var whereClause = RecordFilterHelper.GetAdvancedSearchWhereClause(searchParams, queryParameters, trackingNumber);

            // The surrounding parentheses make the select usable as a derived table inside the
            // worklist statement.
            var searchCte = "(" + RecordFilterHelper.GetBaseSearchSelectStatement(
                whereClause, queryParameters) + ")";
            string sqlStmt =
@"BEGIN TRANSACTION;
" + GetUnifiedSearchString(searchCte, searchParams.UserID, isAscendingSort, timezoneOffset)
    + @"
COMMIT TRANSACTION;";

            // Add parameters used for building Advanced Search query (note: we can't use the same variable name with 2 different types in Dapper)
            queryParameters.AddGlobalParameter("@BeginDate", dates.BeginDate);
            // The same four global parameter names are used by the step-one search and by the
            // reporting query, so any SQL fragment written for one form can refer to them in the
            // other.
            queryParameters.AddGlobalParameter("@EndDate", dates.EndDate);
            queryParameters.AddGlobalParameter("@UserId", searchParams.UserID);
            queryParameters.AddGlobalParameter("@TraceUserId", traceUserId);
            // @TrackingNumber is bound only when a value exists, which matches the trackingNumber
            // passed to the where-clause builder above.
            if (trackingNumber.HasValue) queryParameters.AddGlobalParameter("@TrackingNumber", trackingNumber);

            // Takes a snapshot of every parameter added so far; anything added to the helper after
            // this line would not reach the command.
            DynamicParameters dapperParm = new DynamicParameters(queryParameters.GetParameterDictionary());

            // The reader opens in the using header, outside the try. An error raised while the
            // command starts therefore reaches the caller unwrapped and unlogged; only errors
            // during Load are wrapped below. The timeout is 60 seconds.
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (var dataReader = conn.ExecuteReader(sqlStmt, dapperParm, 
                   commandTimeout: 60, commandType: CommandType.Text))
            {
                try
                {
                    DataTable results = new DataTable();
                    results.Load(dataReader);
                    return results;
                }
                catch (Exception ex)
                {
                    // The message records the user and both dates, and the full SQL text is added
                    // next. This lets the failing statement be rerun by hand with the same dates.
                    string parametersMessage = $"UserID: {searchParams.UserID}; Begin: {dates.BeginDate}; End: {dates.EndDate}";
                    var mainException = new InvalidOperationException("SQL params " + parametersMessage + "; Statement: " + sqlStmt, ex);
                    Log.LogException(LandaRen.Core.ApplicationEnum.TrackerUI,
                        "SearchDataAccess.UnifiedAdvancedSearchAsync", "Error executing search", mainException);
                    // The new exception carries the original as InnerException, so the SQL Server
                    // error is kept for the caller.
                    throw mainException;
                }
            }
        }


        /// <summary>
        /// This is the first phase of the two-query search. It replaces the rows in
        /// Tracker_SearchResults for traceUserId, which GetUnifiedSearchResultsQuery2 reads
        /// afterwards. trackingNumber, when given, is passed on to Step1 to narrow the search.
        /// </summary>
        public void SetupAdvancedSearchTwoQueryTracker(SearchQuery searchParams,
            int traceUserId, int? trackingNumber = null)
        {

            // Uses the same date rules as the single-query path, so both search forms cover the
            // same range for the same SearchQuery.
            SearchDateRange dates = ProcessSearchDateRange(searchParams);

            // ***** Run Phase 1 query
            RunAdvancedSearchStep1Query(searchParams, traceUserId, dates.BeginDate, dates.EndDate, trackingNumber);
        }

        /// <summary>
        /// Uses the search parameters and time zone to determine query date parameters
        /// </summary>
        private SearchDateRange ProcessSearchDateRange(SearchQuery searchParams)
        {
            //The arguments are used to calculate accurate UTCDate for any search results root (UnifiedView or Tracker_SearchResults tables)
            int timezoneOffset = Config.TimeZoneOffsetHours;

            // First build our date parameters, determining the date range, if any
            SearchDateRange dates = new SearchDateRange();

            // Use current time instead of 23:59:59 on the selected end date (more accurate to latest record up to this very time)
            DateTime ClientCurrentTime = DateTime.Now.AddHours(timezoneOffset);
            // This one-day default stays in place for any TimeFrame value the switch does not
            // list. ClientCurrentTime is server time shifted by the configured offset. For
            // example, with an offset of -5 and a server clock at 14:00, client time is 09:00.
            DateTime searchBeginDate = ClientCurrentTime.AddDays(-1);

            // Only the begin date depends on the timeframe, except in NotRelative. For example,
            // LastWeek at client time 09:00 gives a begin of 09:00 seven days earlier and an end
            // of 09:00 now.
            switch (searchParams.TimeFrame)
            {
                // Takes the explicit begin and end dates exactly as given, with no time-zone
                // shift. This is the only case that replaces the end date.
                case SearchRelativeTimeFrameEnum.NotRelative:
                    searchBeginDate = searchParams.SearchBeginDate;
                    ClientCurrentTime = searchParams.SearchEndDate;
                    break;

                // Starts at the beginning of the client's current day, not 24 hours back, so a
                // search at 09:00 covers nine hours.
                case SearchRelativeTimeFrameEnum.TodayOnly:
                    searchBeginDate = ClientCurrentTime.GetStartOfDay();
                    break;

                // Same value as the default set before the switch, listed so the timeframe has its
                // own case.
                case SearchRelativeTimeFrameEnum.LastDay:
                    searchBeginDate = ClientCurrentTime.AddDays(-1);
                    break;

                case SearchRelativeTimeFrameEnum.LastThreeDays:
                    searchBeginDate = ClientCurrentTime.AddDays(-3);
                    break;

                case SearchRelativeTimeFrameEnum.LastWeek:
                    searchBeginDate = ClientCurrentTime.AddDays(-7);
                    break;

                case SearchRelativeTimeFrameEnum.LastTwoWeeks:
                    searchBeginDate = ClientCurrentTime.AddDays(-14);
                    break;

                case SearchRelativeTimeFrameEnum.LastThirtyDays:
                    searchBeginDate = ClientCurrentTime.AddDays(-30);
                    break;

                case SearchRelativeTimeFrameEnum.LastSixtyDays:
                    searchBeginDate = ClientCurrentTime.AddDays(-60);
                    break;

                case SearchRelativeTimeFrameEnum.LastNinetyDays:
                    searchBeginDate = ClientCurrentTime.AddDays(-90);
                    break;

                case SearchRelativeTimeFrameEnum.LastOneEightyDays:
                    searchBeginDate = ClientCurrentTime.AddDays(-180);
                    break;

                // AddYears keeps the calendar date, so on a leap day the result becomes 28
                // February of the previous year.
                case SearchRelativeTimeFrameEnum.LastYear:
                    searchBeginDate = ClientCurrentTime.AddYears(-1);
                    break;

                // 548 days is about one and a half years of 365 days (547.5, rounded up), not a
                // calendar month count.
                case SearchRelativeTimeFrameEnum.Last18Months:
                    searchBeginDate = ClientCurrentTime.AddDays(-548);
                    break;

                // A span of 100 years back serves as an open lower bound while still giving the
                // query a concrete @BeginDate.
                case SearchRelativeTimeFrameEnum.AtAnyTime:
                    searchBeginDate = ClientCurrentTime.AddYears(-100);
                    break;
            }

            // For relative timeframes the end is the client's current moment, not the end of the
            // day.
            dates.BeginDate = searchBeginDate;
            dates.EndDate = ClientCurrentTime;
            return dates;
        }

        /// <summary>
        /// Returns SQL text for reading rather than running it. Each collected parameter becomes a
        /// DECLARE line followed by the statement. Values are written with their default string
        /// form, so dates and strings appear unquoted. No tracking number can be supplied here.
        /// </summary>
        public string GetAdvancedSearchSql(SearchQuery searchParams,
            int traceUserId)
        {
            // First build our date parameters, determining the date range, if any
            SearchDateRange dates = ProcessSearchDateRange(searchParams);
            SearchParameterHelper queryParameters = new SearchParameterHelper();
            // Built without a tracking number, so the text matches what
            // RunAdvancedSearchStep1Query produces when no tracking number is given. The
            // configured MERGE or temp-table choice still applies.
            string sqlStatement = BuildAdvancedSearchSql(searchParams, queryParameters);

            queryParameters.AddGlobalParameter("@BeginDate", dates.BeginDate);
            queryParameters.AddGlobalParameter("@EndDate", dates.EndDate);
            queryParameters.AddGlobalParameter("@UserId", searchParams.UserID);
            queryParameters.AddGlobalParameter("@TraceUserId", traceUserId);

            StringBuilder searchString = new StringBuilder();
            foreach (var param in queryParameters.GetParameterDictionary())
            {
                searchString.AppendLine($"DECLARE @{param.Key} = {param.Value}");
            }

            searchString.AppendLine();
            searchString.Append(sqlStatement);
            return searchString.ToString();
        }

        /// <summary>
        /// Writes the search matches for traceUserId into Tracker_SearchResults. The statement
        /// comes from BuildAdvancedSearchSql and is retried once after any SqlException. Errors are
        /// logged and then rethrown as InvalidOperationException with the parameters and SQL text
        /// attached.
        /// </summary>
        private void RunAdvancedSearchStep1Query(
            SearchQuery searchParams,
            int traceUserId, DateTime beginSearchDate,
            DateTime endSearchDate, int? trackingNumber = null)
        {
            // A fresh helper per run keeps parameter names from an earlier search out of this
            // statement.
            SearchParameterHelper queryParameters = new SearchParameterHelper();
            string sqlStatement = BuildAdvancedSearchSql(searchParams, queryParameters, trackingNumber);

            // Add parameters used for building Advanced Search query (note: we can't use the same variable name with 2 different types in Dapper)
            queryParameters.AddGlobalParameter("@BeginDate", beginSearchDate);
            queryParameters.AddGlobalParameter("@EndDate", endSearchDate);
            queryParameters.AddGlobalParameter("@UserId", searchParams.UserID);
            queryParameters.AddGlobalParameter("@TraceUserId", traceUserId);
            // Bound only when given, which matches the trackingNumber passed into the where clause
            // a few lines up.
            if (trackingNumber != null)
                queryParameters.AddGlobalParameter("@TrackingNumber", trackingNumber);

            DynamicParameters dapperParm = new DynamicParameters(queryParameters.GetParameterDictionary());

            // Both attempts share this connection. Dapper opens a closed connection for each
            // Execute and closes it again afterwards.
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                // Run primary query
                try
                {
                    // The statement runs inside its own BEGIN/COMMIT, so on success the user's old
                    // and new rows never coexist.
                    conn.Execute(sqlStatement, dapperParm,
                        commandTimeout: 60, commandType: CommandType.Text);
                }
                catch (SqlException sqlEx)
                {
                    // Built before the retry so the same message can be used if the second attempt
                    // also fails.
                    string parametersMessage = $"UserID: {searchParams.UserID}; Begin: {beginSearchDate}; End: {endSearchDate}";
                    // The first failure is logged even when the retry succeeds, so the log shows
                    // each failed attempt.
                    Log.LogException(LandaRen.Core.ApplicationEnum.TrackerUI,
                        "SearchDataAccess.PerformAdvancedSearchAsync", "Error on try 1; retrying once", sqlEx);
                    // Retry once in case of SQL timeout
                    try
                    {
                        // Retries with the identical statement and parameter object after any
                        // SqlException, not only a timeout.
                        conn.Execute(sqlStatement, dapperParm, commandTimeout: 60, commandType: CommandType.Text);
                    }
                    catch (Exception ex)
                    {
                        var finalEx = new InvalidOperationException("AdvancedSearch SQL params " + parametersMessage + "; Statement: " + sqlStatement, ex);
                        Log.LogException(LandaRen.Core.ApplicationEnum.TrackerUI,
                            "SearchDataAccess.PerformAdvancedSearchAsync", "Error on try 2", finalEx);
                        // An exception thrown inside one catch clause is not caught by the sibling
                        // catch below. The caller gets this wrapped exception directly, and it is
                        // logged once.
                        throw finalEx;
                    }
                }
                catch (Exception ex)
                {
                    // Non-SQL exceptions from the first attempt are not retried; they are wrapped
                    // and logged at once.
                    string parametersMessage = $"UserID: {searchParams.UserID}; Begin: {beginSearchDate}; End: {endSearchDate}";
                    var finalEx = new InvalidOperationException("AdvancedSearch SQL params " + parametersMessage + "; Statement: " + sqlStatement, ex);
                    Log.LogException(LandaRen.Core.ApplicationEnum.TrackerUI,
                        "SearchDataAccess.PerformAdvancedSearchAsync", "Error executing search", finalEx);
                    throw finalEx;
                }
            }
        }

        /// <summary>
        /// Builds the data query SQL based on the provided search parameters and query parameters
        /// </summary>
        /// <param name="searchParams">Search parameters to build the query from</param>
        /// <param name="searchParameterHelper">The current query parameters for binding arguments</param>
        private string BuildAdvancedSearchSql(SearchQuery searchParams, SearchParameterHelper searchParameterHelper, int? trackingNumber = null)
        {
            // The where clause registers its parameters into searchParameterHelper, which the
            // caller then extends with the global parameters.
            var whereClause = RecordFilterHelper.GetAdvancedSearchWhereClause(searchParams, searchParameterHelper, trackingNumber); 

            // The select must return TraceUserId and TrackNo columns. The MERGE below joins on
            // both, and the temp-table insert expects both.
            var searchCte = RecordFilterHelper.GetAdvancedSearchTrackerSelectStatement(
                whereClause, searchParameterHelper);

            // Both branches end with the user's row set in Tracker_SearchResults equal to the
            // search result. They differ in how they reach it.
            if (Config.IsAdvancedSearchUsingMerge)
            {
                // MERGE touches only the differences. For example, if the stored rows for the user
                // are tracking numbers 1 and 2 and the search returns 2 and 3, then 3 is inserted,
                // 1 is deleted and 2 is left alone. The delete is limited to @TraceUserId so other
                // users' rows are not affected. INSERT VALUES lists no columns, so the table's
                // columns must be exactly these two, in this order.
                return @"
BEGIN TRANSACTION
MERGE INTO [AldaVo].[dbo].Tracker_SearchResults AS dest
USING
(" + searchCte + @") as src
ON dest.TraceUserId = src.TraceUserId AND dest.TrackNo = src.TrackNo
WHEN NOT MATCHED BY TARGET THEN
INSERT VALUES (src.TraceUserId, src.TrackNo)
WHEN NOT MATCHED BY SOURCE AND dest.TraceUserId = @TraceUserId THEN
DELETE;
COMMIT TRANSACTION";
            }
            else
            {
                // Adding in transaction in case of timeout so a user doesn't get data from another user (race condition due to being non-atomic)
                // ie DELETE FROM [AldaVo].[dbo].Tracker_SearchResults WHERE TraceUserId = @TraceUserId is first, then , INSERT INTO.... times out if heavy load,
                // then a 2nd search update, then the old search query INSERTs would come over top of the new search.
                return @"BEGIN TRANSACTION
CREATE TABLE #TempUserAccess (TraceUserId int, TrackNo int);
INSERT INTO #TempUserAccess
(TraceUserId, TrackNo)
" + searchCte + @"
DELETE FROM [AldaVo].[dbo].Tracker_SearchResults WHERE TraceUserId = @TraceUserId
INSERT INTO [AldaVo].[dbo].Tracker_SearchResults
SELECT  @TraceUserId,
        TrackNo
        FROM #TempUserAccess
DROP TABLE #TempUserAccess;
COMMIT TRANSACTION";
            }

        }

        /// <summary>
        /// Gets a list of all users configured for the current user's security group
        /// </summary>
        /// <param name="userId">The ID for the user to query on</param>
        /// <returns>Dictionary of user id, user formatted name (last, first) </returns>
        public Dictionary<string, string> GetUserListValues(string userId)
        {
            // Builds the label as "Last, First". A null name part becomes an empty string in the
            // concatenation. ToDictionary throws if the procedure returns the same RHA_ID twice.
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                return conn.Query("User_GetUsersInSameSecurityGroup",
                    new { CurrentUserId = userId },
                    buffered: true,
                    commandType: CommandType.StoredProcedure)
                  .ToDictionary(row => (string)row.RHA_ID, 
                  row => (string)row.LastName + ", " + (string)row.FirstName);
            }
        }

        /// <summary>
        /// Obtains the values configured for a select-type custom field
        /// </summary>
        public IEnumerable<(string Description, string Value)> GetDropdownListRows(int fieldId)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                // Dapper maps the three columns to the tuple by position. ToList reads every row
                // before the connection is disposed, so the returned sequence can be enumerated
                // later.
                var queryRows = conn.Query<(int rowId, string value, int selectId)>("Custom.GetSelectFieldValues",
                    new { SelectFieldID = fieldId }, buffered: true, commandType: CommandType.StoredProcedure)
                    .ToList();
                // rowId and selectId are dropped, and the stored value serves as both the shown
                // description and the submitted value.
                return queryRows.Select(row => (row.value, row.value));
            }
        }

        public async Task<List<SavedSearchItem>> GetSearchQueryHistoryAsync(string userId)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                // Awaited inside the using block, so the connection stays open until all rows are
                // read.
                return (await conn.QueryAsync<SavedSearchItem>("TrackerSearches_Retrieve",
                    new { StaffId = userId }, commandType: CommandType.StoredProcedure)).ToList();
            }
        }

        public SavedSearchItem GetSearchQuery(Guid searchId)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                // Single() throws when no saved search has this id, so callers must pass an
                // existing id.
                return conn.Query<SavedSearchItem>("TrackerSearches_RetrieveItem",
                    new { TrackerSearchId = searchId },
                    buffered: true,
                    commandType: CommandType.StoredProcedure)
                    .Single();
            }
        }

        /// <summary>
        /// Unlike SaveUserSearchToHistory, this method creates no id, so callers get nothing back
        /// to refer to the new entry.
        /// </summary>
        public void AddSearchToHistory(string userId, byte[] query, string searchDescription)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("TrackerSearches_Insert",
                    new
                    {
                        SearchQueryParameters = query,
                        StaffId = userId,
                        SearchDescription = searchDescription
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Saves the search to history with a new ID and returns the new ID
        /// </summary>
        public Guid SaveUserSearchToHistory(string userId, byte[] query, string searchDescription)
        {
            // The id is generated in code and passed to the procedure, so it can be returned
            // without reading it back from the database.
            Guid newSearchId = Guid.NewGuid();

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("TrackerSearches_InsertAdvancedSearch",
                    new
                    {
                        TrackerSearchId = newSearchId,
                        SearchQueryParameters = query,
                        StaffId = userId,
                        SearchDescription = searchDescription
                    },
                    commandType: CommandType.StoredProcedure);
                return newSearchId;
            }
        }

        /// <summary>
        /// Gets a list of teams the user has access to
        /// </summary>
        /// <param name="userId">The ID for the user to query on</param>
        /// <returns>Dictionary of team ID, team name ordered by team Name</returns>
        public Dictionary<string, string> GetTeamListValues(string userId)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                // ToDictionary throws if the procedure returns a TeamID twice.
                return conn.Query("Teams_GetUserAccessibleTeams", 
                    new { UserId = userId },         
                    buffered: true,
                    commandType: CommandType.StoredProcedure)
                  .ToDictionary(row => (string)row.TeamID,
                  row => (string)row.TeamName);
            }
        }

        public DataTable GetUnifiedSearchResultsQuery2(string userId, int traceUserId, bool isAscendingSort, int? timezoneOffset)
        {
            // We cannot cache on trackno as this will actually be different for different users
            string userTeam = TrackerClientCaching.GetUserTeam(userId, ConnectionString);
            string userHospital = TrackerClientCaching.GetUserHospital(userId, ConnectionString);

            var customFields = TrackerClientCaching.GetQueriedCustomFields(userId, userTeam, userHospital, ConnectionString);

            // All three builders take the same list in the same order. CST aliases are numbered by
            // position, so the CTE, the select list and the joins only line up when they see an
            // identical list.
            string cteSectionCustom = BuildCustomFieldCte(customFields);
            string selectSectionCustom = BuildCustomFieldSelectClause(customFields);
            string joinTableCustom = BuildCustomFieldJoinClause(customFields);

            string sqlStatement = RecordFilterHelper.GetUnifiedSearchSelectStatement(
                cteSectionCustom, selectSectionCustom, joinTableCustom, 
                isAscendingSort, "Aldavo.dbo.Tracker_SearchResults", timezoneOffset: timezoneOffset);

            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (var dataReader = conn.ExecuteReader(sqlStatement, 
                new { UserId = userId, TraceUserId = traceUserId }, 
                commandTimeout: 60, commandType: CommandType.Text))
            {
                DataTable results = new DataTable();
                results.Load(dataReader);

                return results;
            }
        }

        /// <summary>
        /// Returns the worklist select text without running it. tableName can be a real table or a
        /// parenthesized subquery, as GetRecordsSingleQuery passes. This method uses the worklist
        /// statement, whereas GetUnifiedSearchResultsQuery2 uses the unified one.
        /// </summary>
        public string GetUnifiedSearchString(string tableName, string userId, bool isAscendingSort, int? timezoneOffset)
        {
            // We cannot cache on trackno as this will actually be different for different users
            string userTeam = TrackerClientCaching.GetUserTeam(userId, ConnectionString);
            string userHospital = TrackerClientCaching.GetUserHospital(userId, ConnectionString);

            var customFields = TrackerClientCaching.GetQueriedCustomFields(userId, userTeam, userHospital, ConnectionString);

            string cteSectionCustom = BuildCustomFieldCte(customFields);
            string selectSectionCustom = BuildCustomFieldSelectClause(customFields);
            string joinTableCustom = BuildCustomFieldJoinClause(customFields);

            string sqlStatement = RecordFilterHelper.GetWorklistSearchSelectStatement(
                cteSectionCustom, selectSectionCustom, joinTableCustom,
                isAscendingSort, tableName, timezoneOffset: timezoneOffset);

            return sqlStatement;
        }

        /// <summary>
        /// Updates advanced search filter value to the proper datetime value to (hopefully) maintain cache keys
        /// </summary>
        /// <param name="filterOptionItem">Advanced search option, regardless of it is set to use a relative date</param>
        private void UpdateSearchQueryRelativeFilter(FilterOptionItem filterOptionItem)
        {
            //Only do this if it is relative
            if (!filterOptionItem.ComparisonTimespanValue.HasValue)
            {
                // An absolute filter keeps the dates it already carries.
                return;
            }
            
            // Uses the configured offset, the same one used by ProcessSearchDateRange, so filter
            // dates and the main range share a clock.
            int timezoneOffset = Config.TimeZoneOffsetHours;

            // Need to assign end time instead of using .Today for accuracy
            var clientTime = DateTime.Now.AddHours(timezoneOffset);
            // The end is set before the switch, and every case counts back from it. For example,
            // with LastThreeDays at client time 10:00, the filter runs from 10:00 three days ago
            // to 10:00 now.
            filterOptionItem.ComparisonDateEndValue = clientTime;
            switch (filterOptionItem.ComparisonTimespanValue.Value)
            {
                // Uses the start of the client's day, matching TodayOnly in the main date range.
                case SearchRelativeTimeFrameEnum.TodayOnly:
                    filterOptionItem.ComparisonDateValue = clientTime.GetStartOfDay();
                    break;

                case SearchRelativeTimeFrameEnum.LastDay:
                    filterOptionItem.ComparisonDateValue = filterOptionItem.ComparisonDateEndValue.AddDays(-1);
                    break;

                case SearchRelativeTimeFrameEnum.LastThreeDays:
                    filterOptionItem.ComparisonDateValue = filterOptionItem.ComparisonDateEndValue.AddDays(-3);
                    break;

                case SearchRelativeTimeFrameEnum.LastWeek:
                    filterOptionItem.ComparisonDateValue = filterOptionItem.ComparisonDateEndValue.AddDays(-7);
                    break;

                case SearchRelativeTimeFrameEnum.LastTwoWeeks:
                    filterOptionItem.ComparisonDateValue = filterOptionItem.ComparisonDateEndValue.AddDays(-14);
                    break;

                case SearchRelativeTimeFrameEnum.LastThirtyDays:
                    filterOptionItem.ComparisonDateValue = filterOptionItem.ComparisonDateEndValue.AddDays(-30);
                    break;

                case SearchRelativeTimeFrameEnum.LastSixtyDays:
                    filterOptionItem.ComparisonDateValue = filterOptionItem.ComparisonDateEndValue.AddDays(-60);
                    break;

                case SearchRelativeTimeFrameEnum.LastNinetyDays:
                    filterOptionItem.ComparisonDateValue = filterOptionItem.ComparisonDateEndValue.AddDays(-90);
                    break;

                case SearchRelativeTimeFrameEnum.LastOneEightyDays:
                    filterOptionItem.ComparisonDateValue = filterOptionItem.ComparisonDateEndValue.AddDays(-180);
                    break;

                case SearchRelativeTimeFrameEnum.LastYear:
                    filterOptionItem.ComparisonDateValue = filterOptionItem.ComparisonDateEndValue.AddYears(-1);
                    break;

                case SearchRelativeTimeFrameEnum.Last18Months:
                    filterOptionItem.ComparisonDateValue = filterOptionItem.ComparisonDateEndValue.AddDays(-548);
                    break;

                case SearchRelativeTimeFrameEnum.AtAnyTime:
                    filterOptionItem.ComparisonDateValue = filterOptionItem.ComparisonDateEndValue.AddYears(-100);
                    break;

                // Any timespan not listed, NotRelative included, throws. The exception uses the
                // enum's text as its parameter name.
                default:
                    throw new ArgumentOutOfRangeException(filterOptionItem.ComparisonTimespanValue.Value + "", 
                        "Unexpected comparison time specified");
            }
        }

        /// <summary>
        /// Builds and runs a report query in one batch. A table variable is filled with the
        /// matching tracking numbers, then the unified select reads from it with custom-field
        /// columns. The time-zone offset comes from the caller, not from configuration, and
        /// relative filters in searchParams are reset to the current time on each call.
        /// </summary>
        public DataTable PrepareAndGetUnifiedResultsForReporting(SearchQuery searchParams, 
            string userId, int traceUserId, int timeZoneOffsetHours)
        {
            //The arguments are used to calculate accurate UTCDate for any search results root (UnifiedView or Tracker_SearchResults tables)

            // Use current time instead of 23:59:59 on the selected end date (more accurate to latest record up to this very time)
            DateTime endSearchDate = DateTime.Now.AddHours(timeZoneOffsetHours);
            // Assigned in both branches, either directly or through the out parameter, so the
            // compiler accepts its use below.
            DateTime beginSearchDate;
            // Explicit dates replace both ends. Otherwise the end stays at the current client time
            // and the begin is derived from it.
            if (searchParams.TimeFrame == SearchRelativeTimeFrameEnum.NotRelative)
            {
                // Specific date range chosen
                beginSearchDate = searchParams.SearchBeginDate;
                endSearchDate = searchParams.SearchEndDate;
            }
            else
            {
                // they chose relative date filter
                SetEndTimeForRelativeDates(searchParams.TimeFrame, timeZoneOffsetHours, endSearchDate, out beginSearchDate);
            }

            //First update search filter accordingly
            if (searchParams.Filters.IsFiltered)
            {
                // Each filter object is changed in place, so the caller's SearchQuery afterwards
                // holds the refreshed dates.
                foreach (var filter in searchParams.Filters.FilterCollection)
                {
                    UpdateSearchQueryRelativeFilter(filter);
                }
            }

            //Second, first perform the search and get the correct list of trackNo's
            var queryParameters = new SearchParameterHelper();
            // No tracking number is passed, so reports always cover the full search.
            var advSearchCte = RecordFilterHelper.GetAdvancedSearchWhereClause(
                searchParams, queryParameters);

            queryParameters.AddGlobalParameter("@BeginDate", beginSearchDate);
            queryParameters.AddGlobalParameter("@EndDate", endSearchDate);
            queryParameters.AddGlobalParameter("@UserId", searchParams.UserID);
            queryParameters.AddGlobalParameter("@TraceUserId", traceUserId);

            DynamicParameters dapperParm = new DynamicParameters(queryParameters.GetParameterDictionary());

            // This select fills the table variable declared just below, so it must return a single
            // TrackNo column.
            string advancedSearchSql = RecordFilterHelper.GetAdvancedSearchSelectForReporting(advSearchCte);

            // A table variable exists only within one batch, so the declare, the insert and the
            // reading select must be sent together. That is why this text is passed as a prefix to
            // the unified select instead of running separately.
            string sqlStatement = @"DECLARE @temporarySearchResults AS TABLE (TrackNo int)
                                                   INSERT INTO @temporarySearchResults
                                                   " + advancedSearchSql;

            // Custom fields here come from GetCustomFields by user only, not the team and hospital
            // lookup used by the interactive searches.
            var customFields = TrackerClientCaching.GetCustomFields(userId, ConnectionString);
            string cteSectionCustom = BuildCustomFieldCte(customFields);
            string selectSectionCustom = BuildCustomFieldSelectClause(customFields);
            string joinTableCustom = BuildCustomFieldJoinClause(customFields);

            // The sort order is fixed to descending (false), and the table variable's name is
            // given as the source table.
            string searchQuery = RecordFilterHelper.GetUnifiedSearchSelectStatement(cteSectionCustom, selectSectionCustom, joinTableCustom, false, "@temporarySearchResults", sqlStatement);

            // The full generated SQL goes into the detail log before it runs, so a failing report
            // can be rerun by hand.
            Log.LogDetail(LandaRen.Core.ApplicationEnum.TrackerUI,
                "SearchDataAccess.PrepareAndGetUnifiedSearchResults",
                "Preparing custom scheduled report SQL\n" + searchQuery);
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (var dataReader = conn.ExecuteReader(searchQuery, dapperParm, 
                commandTimeout: 60, commandType: CommandType.Text))
            {
                DataTable results = new DataTable();
                results.Load(dataReader);

                return results;
            }

        }

        /// <summary>
        /// Derives the begin date from endSearchDate using the same spans as
        /// ProcessSearchDateRange. Any timeframe not listed, NotRelative included, throws, which is
        /// why the only caller routes NotRelative around this method.
        /// </summary>
        private void SetEndTimeForRelativeDates(SearchRelativeTimeFrameEnum timeFrame,
            int timeZoneOffset,
            DateTime endSearchDate,
            out DateTime beginSearchDate)
        {
            switch (timeFrame)
            {
                case SearchRelativeTimeFrameEnum.TodayOnly:
                    // Start of the given end date's day; for example, an end of 15:30 gives 00:00
                    // the same day.
                    beginSearchDate = endSearchDate.GetStartOfDay();
                    break;

                case SearchRelativeTimeFrameEnum.LastDay:
                    beginSearchDate = endSearchDate.AddDays(-1);
                    break;

                case SearchRelativeTimeFrameEnum.LastThreeDays:
                    beginSearchDate = endSearchDate.AddDays(-3);
                    break;

                case SearchRelativeTimeFrameEnum.LastWeek:
                    beginSearchDate = endSearchDate.AddDays(-7);
                    break;

                case SearchRelativeTimeFrameEnum.LastTwoWeeks:
                    beginSearchDate = endSearchDate.AddDays(-14);
                    break;

                case SearchRelativeTimeFrameEnum.LastThirtyDays:
                    beginSearchDate = endSearchDate.AddDays(-30);
                    break;

                case SearchRelativeTimeFrameEnum.LastSixtyDays:
                    beginSearchDate = endSearchDate.AddDays(-60);
                    break;

                case SearchRelativeTimeFrameEnum.LastNinetyDays:
                    beginSearchDate = endSearchDate.AddDays(-90);
                    break;

                case SearchRelativeTimeFrameEnum.LastOneEightyDays:
                    beginSearchDate = endSearchDate.AddDays(-180);
                    break;

                case SearchRelativeTimeFrameEnum.LastYear:
                    beginSearchDate = endSearchDate.AddYears(-1);
                    break;

                // 548 days, the same span as Last18Months in the main date range.
                case SearchRelativeTimeFrameEnum.Last18Months:
                    beginSearchDate = endSearchDate.AddDays(-548);
                    break;

                case SearchRelativeTimeFrameEnum.AtAnyTime:
                    beginSearchDate = endSearchDate.AddYears(-100);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("timeFrame", "Unexpected timeframe specified");
            }
        }

        /// <summary>
        /// Pivots custom-field values into one row per TrackNo and PatientNo, with one CTE per
        /// value table in use. fieldi counts every field in list order, so the alias CST{n} is the
        /// field's position in the whole list, not within its type. For example, [text 5, date 8,
        /// text 12] gives textFields with CST0 and CST2, and dateFields with CST1. MAX picks the
        /// field's value out of the grouped rows; if a field has several rows, the largest wins.
        /// </summary>
        private string BuildCustomFieldCte(List<CustomFieldItem> customFields)
        {
            List<string> selectClauseText = new List<string>();
            List<string> selectClauseSelect = new List<string>();
            List<string> selectClauseDate = new List<string>();
            List<string> selectClauseNumber = new List<string>();
            List<string> selectClauseBool = new List<string>();

            int fieldi = 0;
            foreach (var field in customFields)
            {
                switch (field.FieldType)
                {
                    // Types A and D share the date table, and types L and S share the select
                    // table. The join builder below must map types the same way so each joined CTE
                    // exists.
                    case "T":
                        selectClauseText.Add($"MAX(CASE FieldID WHEN {field.FieldID} THEN TextValue END) AS CST{fieldi}");
                        break;
                    case "A":
                    case "D":
                        selectClauseDate.Add($"MAX(CASE FieldID WHEN {field.FieldID} THEN DateValue END) AS CST{fieldi}");
                        break;
                    case "B":
                        selectClauseBool.Add($"MAX(CASE FieldID WHEN {field.FieldID} THEN BoolValue END) AS CST{fieldi}");
                        break;
                    case "L":
                    case "S":
                        selectClauseSelect.Add($"MAX(CASE FieldID WHEN {field.FieldID} THEN SelectValue END) AS CST{fieldi}");
                        break;
                    case "N":
                        selectClauseNumber.Add($"MAX(CASE FieldID WHEN {field.FieldID} THEN NumberValue END) AS CST{fieldi}");
                        break;
                    default:
                        // An unknown type aborts before any SQL is produced, so a query is never
                        // built with a missing column.
                        throw new ArgumentOutOfRangeException(field.FieldType, "Unexpected custom field type passed in: " + field.FieldType);
                }

                fieldi++;
            }


            // Every field either lands in one list or throws, so this is empty exactly when
            // customFields is empty. Callers then get no WITH clause at all.
            if (selectClauseText.Count == 0 && selectClauseSelect.Count == 0 && selectClauseDate.Count == 0 &&
                selectClauseNumber.Count == 0 && selectClauseBool.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sql = new StringBuilder(512);
            //Start
            sql.Append("WITH ");
            if (selectClauseText.Count > 0)
            {
                //Text section
                sql.Append(@" textFields AS ( SELECT TrackNo, PatientNo,");
                // AppendLine ends each expression with a newline, so separating commas start the
                // next line and the FROM clause begins on a fresh line.
                for (int i = 0; i < selectClauseText.Count; i++)
                {
                    sql.AppendLine(selectClauseText[i]);
                    if (i < selectClauseText.Count - 1)
                    {
                        sql.Append(",");
                    }
                }

                // Grouping by TrackNo and PatientNo gives one row per record and patient, which is
                // the key the join clause uses.
                sql.Append(@"FROM AldaVo.Custom.TextValue
    GROUP BY TrackNo, PatientNo)");
            }

            if (selectClauseSelect.Count > 0)
            {
                if (sql.Length > 5) sql.Append(",");
                //Select Box section
                sql.Append(@" selectFields AS ( SELECT TrackNo, PatientNo,");
                for (int i = 0; i < selectClauseSelect.Count; i++)
                {
                    sql.AppendLine(selectClauseSelect[i]);
                    if (i < selectClauseSelect.Count - 1)
                    {
                        sql.Append(",");
                    }
                }

                sql.Append(@"FROM AldaVo.Custom.SelectValue
    GROUP BY TrackNo, PatientNo)");
            }

            if (selectClauseDate.Count > 0)
            {
                if (sql.Length > 5) sql.Append(",");
                //Date section
                sql.Append(@" dateFields AS ( SELECT TrackNo, PatientNo,");
                for (int i = 0; i < selectClauseDate.Count; i++)
                {
                    sql.AppendLine(selectClauseDate[i]);
                    if (i < selectClauseDate.Count - 1)
                    {
                        sql.Append(",");
                    }
                }

                sql.Append(@"FROM AldaVo.Custom.DateValue
    GROUP BY TrackNo, PatientNo)");
            }

            if (selectClauseNumber.Count > 0)
            {
                if (sql.Length > 5) sql.Append(",");
                //Number section
                sql.Append(@" numberFields AS ( SELECT TrackNo, PatientNo,");
                for (int i = 0; i < selectClauseNumber.Count; i++)
                {
                    sql.AppendLine(selectClauseNumber[i]);
                    if (i < selectClauseNumber.Count - 1)
                    {
                        sql.Append(",");
                    }
                }

                sql.Append(@"FROM AldaVo.Custom.NumberValue
    GROUP BY TrackNo, PatientNo)");
            }

            if (selectClauseBool.Count > 0)
            {
                if (sql.Length > 5) sql.Append(",");
                //Bool section
                sql.Append(@" boolFields AS ( SELECT TrackNo, PatientNo,");
                for (int i = 0; i < selectClauseBool.Count; i++)
                {
                    sql.AppendLine(selectClauseBool[i]);
                    if (i < selectClauseBool.Count - 1)
                    {
                        sql.Append(",");
                    }
                }

                sql.Append(@"FROM AldaVo.Custom.BoolValue
    GROUP BY TrackNo, PatientNo)");
            }

            //Finally return the CTE as a string;
            return sql.ToString();
        }

        /// <summary>
        /// Each line starts with a comma, so the text is meant to follow existing columns in the
        /// select list. Aliases use position i, matching the CST numbering of BuildCustomFieldCte
        /// for the same list. A closing bracket in a name is doubled; for example, "Due]Date"
        /// becomes [Due]]Date].
        /// </summary>
        private string BuildCustomFieldSelectClause(List<CustomFieldItem> customFields)
        {
            StringBuilder sql = new StringBuilder(512);

            // With no fields nothing is added, which matches the empty CTE and join text for the
            // same list.
            if (customFields.Count == 0)
            {
                //No custom fields, return empty, no text is necessary;
                return string.Empty;
            }

            //Starting index for Custom fields
            for (int i = 0; i < customFields.Count; i++)
            {
                sql.AppendLine($",CST{i} AS [{customFields[i].FieldName?.Replace("]", "]]")}]");
            }

            return sql.ToString();
        }

        /// <summary>
        /// Adds one LEFT JOIN per value type used, so records without custom values keep their row
        /// with null CST columns. The join conditions use the aliases vc and p, which the enclosing
        /// select must define. Type letters map exactly as in BuildCustomFieldCte; if one changes
        /// without the other, a join would name a CTE that was never built.
        /// </summary>
        private string BuildCustomFieldJoinClause(List<CustomFieldItem> customFields)
        {
            StringBuilder sql = new StringBuilder(512);

            //Build the join logic next
            bool usesText = false;
            bool usesSelect = false;
            bool usesDate = false;
            bool usesNumber = false;
            bool usesBool = false;
            //Start building custom join statements
            int fieldi = 0;
            foreach (var field in customFields)
            {
                switch (field.FieldType)
                {
                    case "T":
                        usesText = true;
                        break;
                    case "A":
                    case "D":
                        usesDate = true;
                        break;
                    case "B":
                        usesBool = true;
                        break;
                    case "L":
                    case "S":
                        usesSelect = true;
                        break;
                    case "N":
                        usesNumber = true;
                        break;
                    default:
                        // Throws on the same unknown types as the CTE builder, so both fail
                        // together on a bad list.
                        throw new ArgumentOutOfRangeException(field.FieldType, "Unexpected custom field type passed in: " + field.FieldType);
                }

                fieldi++;
            }

            // Join order does not affect the result, since each CTE joins only on the outer record
            // and patient.
            if (usesText)
            {
                //Assign the query to return text fields (if any)
                sql.AppendLine(@"LEFT JOIN textFields tv ON vc.TrackNo = tv.TrackNo AND p.PatientNo = tv.PatientNo");
            }

            if (usesSelect)
            {
                //Assign the query to return master list fields (if any)
                sql.AppendLine(@"LEFT JOIN selectFields sv ON vc.TrackNo = sv.TrackNo AND p.PatientNo = sv.PatientNo");
            }

            if (usesDate)
            {
                sql.AppendLine(@"LEFT JOIN dateFields dv ON vc.TrackNo = dv.TrackNo AND p.PatientNo = dv.PatientNo");
            }

            if (usesNumber)
            {
                //Assign the query to return number fields (if any)
                sql.AppendLine(@"LEFT JOIN numberFields nv ON vc.TrackNo = nv.TrackNo AND p.PatientNo = nv.PatientNo");
            }

            if (usesBool)
            {
                sql.AppendLine(@"LEFT JOIN boolFields bv ON vc.TrackNo = bv.TrackNo AND p.PatientNo = bv.PatientNo");
            }
            return sql.ToString();
        }

        /// <summary>
        /// The random procedure runs when RandomSelectionCount has a value. It passes that count as
        /// PopulationSize along with MinimumDuration and sends no row cap. Otherwise
        /// Quality_SearchAlt runs with MaxRow fixed at 500.
        /// </summary>
        public List<QualityDataItem> QualitySearchForRecords(QualityQuery query)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                // MinimumDuration is sent only to the random procedure.
                if (query.RandomSelectionCount == null)
                {
                    return conn.Query<QualityDataItem>("Quality_SearchAlt", 
                        new
                        {
                            StartDate = query.StartDate,
                            EndDate = query.EndDate,
                            UserId = query.UserId,
                            UserName = query.User,
                            TeamName = query.Team,
                            Flagged = query.IsFlagged,
                            Scored = query.Scored,
                            MaxRow = 500,
                            FilterNotApplicableQuestions = query.IsNotApplicable,
                            FilterForStatusUpdate = query.IsStatus,
                            FilterReviewedOnly = query.IsReviewedTypeSearch,
                            AudioOnly = query.IsRecordTypeAudio
                        }, commandType: CommandType.StoredProcedure)
                        .ToList();
                }
                else
                {
                    return conn.Query<QualityDataItem>("Quality_SearchRandom", 
                        new
                        {
                            StartDate = query.StartDate,
                            EndDate = query.EndDate,
                            UserId = query.UserId,
                            UserName = query.User,
                            TeamName = query.Team,
                            Flagged = query.IsFlagged,
                            Scored = query.Scored,
                            MinimumDuration = query.MinimumDuration,
                            PopulationSize = query.RandomSelectionCount.Value, 
                            FilterNotApplicableQuestions = query.IsNotApplicable,
                            FilterForStatusUpdate = query.IsStatus,
                            FilterReviewedOnly = query.IsReviewedTypeSearch,
                            AudioOnly = query.IsRecordTypeAudio
                        }, commandType: CommandType.StoredProcedure)
                        .ToList();

                }
            }
        }

        /// <summary>
        /// Looks up quality data for one tracking number and user. None of the date or team filters
        /// from the query-based overload apply.
        /// </summary>
        public List<QualityDataItem> QualitySearchForRecords(int trackingNumber, string userId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<QualityDataItem>("Quality_SearchTransaction", 
                    new
                    {
                        TrackingNumber = trackingNumber,
                        UserId = userId
                    }, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Changes only the description of an existing saved search; the stored query bytes are
        /// left alone.
        /// </summary>
        public void UpdateSearchDescription(Guid trackerSearchId, string searchDescription)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Execute("TrackerSearches_UpdateDescription",
                    new
                    {
                        TrackerSearchId = trackerSearchId,
                        SearchDescription = searchDescription
                    },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Sends every reference-query filter to one procedure, with MaxRow fixed at 500 as in the
        /// non-random record search.
        /// </summary>
        public List<QualityReferenceDataItem> QualitySearchForReferenceRecords(QualityReferenceItemQuery query)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                return conn.Query<QualityReferenceDataItem>("Quality_SearchReferenceItems",
                    new
                    {
                        StartDate = query.StartDate,
                        EndDate = query.EndDate,
                        ReferenceNumber = query.ReferenceNumber,
                        Flagged = query.IsFlagged,
                        Scored = query.Scored,
                        MaxRow = 500,
                        ScorecardTemplateId = query.ScorecardTemplateId,
                        FilterNotApplicableQuestions = query.IsNotApplicable,
                        FilterForStatusUpdate = query.IsStatus,
                        FilterReviewedOnly = query.IsReviewedTypeSearch,
                        ExternalTeamId = query.ExternalTeamId, 
                        ExternalUserId = query.ExternalUserId,
                        TraceTeamId = query.TraceTeamId,
                        TraceUserId = query.TraceUserId, 
                        ReferenceDate = query.ReferenceDate
                    }, commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Gets the records that are still to be transcribed.
        /// </summary>
        public DataTable GetTranscriptionRecords()
        {
            // Two branches joined by UNION ALL. The first returns records whose field-11 select
            // value is in the listed set. The second returns records that have no field-11 row at
            // all, with a null status. A record whose field-11 value is outside the set appears in
            // neither. Both branches require the field-9 text value shown, type CCM with subtype
            // IMP, and IsHidden = 0. Joins can return a record more than once when it has several
            // matching value or audio rows.
            string sql = @"
SELECT v.TrackNo
	,v.TranDate AS Added
	,s.SelectValue AS [TranscriptionStatus]
	,a.Duration AS [AudioLength]
FROM aldavo.dbo.aldavo v
LEFT JOIN aldavo.custom.SelectValue s ON v.TrackNo = s.TrackNo
	AND s.FieldID = 11
LEFT JOIN aldavo.dbo.AudioDataView a ON v.TrackNo = a.TrackingNumber
INNER JOIN aldavo.Custom.TextValue t ON v.TrackNo = t.TrackNo
	AND t.FieldID = 9 and t.TextValue = 'Transcription Request'
WHERE v.TranType = 'CCM'
	AND v.SubTranType = 'IMP'
	AND s.SelectValue IN ('Rush', 'New', 'Pat Sample', 'Lee Example')
	AND v.IsHidden = 0

union all

SELECT v.TrackNo
	,v.TranDate AS Added
	,null AS [TranscriptionStatus]
	,a.Duration AS [AudioLength]
FROM aldavo.dbo.aldavo v
LEFT JOIN aldavo.dbo.AudioDataView a ON v.TrackNo = a.TrackingNumber
INNER JOIN aldavo.Custom.TextValue t ON v.TrackNo = t.TrackNo
	AND t.FieldID = 9 and t.TextValue = 'Transcription Request'
WHERE v.TranType = 'CCM'
	AND v.SubTranType = 'IMP'
    AND NOT EXISTS (SELECT 1 FROM aldavo.custom.SelectValue where TrackNo = v.TrackNo and FieldID = 11)
	AND v.IsHidden = 0
";
            // No parameters are bound and no timeout is passed, so the driver's default command
            // timeout applies instead of the 60 seconds used by the search queries.
            using (var conn = new SqlConnection(ConnectionString))
            using (var dataReader = conn.ExecuteReader(sql, 
                commandType: CommandType.Text))
            {
                DataTable results = new DataTable();
                results.Load(dataReader);

                return results;
            }
        }
    }
}
