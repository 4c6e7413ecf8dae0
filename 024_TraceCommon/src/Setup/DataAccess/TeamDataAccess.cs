/*
 * Reads and writes team records in the TeamMaster table, plus related users, sites, security-group
 * access and flag values, through Dapper over SqlConnection. Each method opens its own connection
 * from ConnectionString, runs one query or stored procedure, and returns a scalar, a list, an
 * untyped DataTable or a typed TeamsDataSet table. Calls share no state except the connection
 * string, so they can run in any order. Several reads hide teams whose Description starts with
 * '~'. Two lookups try a stored procedure first and fall back to inline SQL on any exception.
 * Update is the only method that uses an explicit transaction, so a team rename and its FlagMaster
 * rows change together.
 */
using System; 
using System.Collections.Generic; 
using System.Diagnostics.CodeAnalysis; 
using System.Text; 
using System.Data; 
using System.Data.SqlClient;
using System.Linq; 

using Dapper;
using LandaRen.Core.Utilities; 
using Trace.Common.Setup.Models;

namespace Trace.Common.Setup.DataAccess 
{ 
    public class TeamDataAccess 
    { 
        #region Fields & Properties

        /// <summary>
        /// The connection string is passed through SanitizeConnectionString once, here, and the
        /// result is stored for every later call.
        /// </summary>
        public TeamDataAccess(string connectionString)
        {
            ConnectionString = connectionString.SanitizeConnectionString();
        }
        /// <summary>
        /// Every method builds a new SqlConnection from the current value, so assigning this
        /// property changes where all later calls go.
        /// </summary>
        public string ConnectionString { get; set; } 

        #endregion
        #region public methods
       /// <summary>
       /// Appends a table of active teams (Team, Description) to the caller's DataSet, creating the
       /// DataSet when it is null. Each call adds one more table rather than replacing an earlier
       /// one. Both lists must be non-null because Count is read; an empty list means no filter on
       /// that column.
       /// </summary>
       [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public void GetTeamList(List<string> hospitalList, List<string> departmentList, ref DataSet ds)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT Team, Description ");
            sql.Append("FROM TeamMaster ");
            sql.Append("WHERE Active = 'Y' ");

            // Example: hospitalList ["H1","H2"] with an empty departmentList produces "WHERE
            // Active = 'Y' AND HospitalID in @HospitalIds AND SUBSTRING(...) <> '~' ORDER BY
            // Description".
            List<string> filters = new List<string>();

            if (hospitalList.Count > 0)
            {
                filters.Add("HospitalID in @HospitalIds");
            }

            if (departmentList.Count > 0)
            {
                filters.Add("DepartmentID in @DepartmentIds");
            }

            // Add SQL for filters
            for (int i = 0; i < filters.Count; i++)
            {
                sql.AppendFormat("AND {0} ", filters[i]);
            }

            // Every filter starts with AND because the WHERE clause already holds the Active test,
            // so no check for a first condition is needed.
            sql.Append("  AND SUBSTRING([Description], 1, 1) <> '~' ORDER BY Description");

            // Dapper expands each list parameter used after "in" into one SQL parameter per
            // element, which is why the filters name @HospitalIds and @DepartmentIds without
            // parentheses.
            using (var connection = new SqlConnection(ConnectionString))
            using (var reader = connection.ExecuteReader(
                sql.ToString(),
                new { HospitalIds = hospitalList, DepartmentIds = departmentList },
                commandType: CommandType.Text))
            { 
                DataTable tbl = new DataTable();
                tbl.Load(reader);
                // The ref parameter lets a caller either pass an existing DataSet to collect
                // several tables or pass null and receive a new one.
                if (ds == null)
                {
                    ds = new DataSet();
                }
                ds.Tables.Add(tbl);
            }
        }
        /// <summary>
        /// Returns a team's description, or "" when no row matches, because concatenating
        /// string.Empty turns a null result into an empty string.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public string GetTeamDescription(string team)
        { 
            using (var connection = new SqlConnection(ConnectionString))
            {
                try
                {
                    return connection.Query<string>(
                        sql: "TeamMaster_GetTeamName",
                        param: new { teamID = team },
                        commandType: CommandType.StoredProcedure)
                        .SingleOrDefault() + string.Empty;
                }
                catch
                {
                    // Any exception from the stored-procedure call, including SingleOrDefault
                    // finding more than one row, leads here. An exception thrown by this query
                    // goes to the caller.
                    return connection.Query<string>(
                        "SELECT Description FROM TeamMaster WHERE Team = @TeamID",
                        new { teamID = team },
                        commandType: CommandType.Text)
                        .SingleOrDefault() + string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns every row the TeamMaster_GetTeams procedure yields, mapped by column name onto
        /// TeamItem. ToList runs while the connection is still open.
        /// </summary>
        internal IEnumerable<TeamItem> GetTeamList()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TeamItem>("TeamMaster_GetTeams", commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Unlike most reads here, this applies no Active filter and no '~' filter, so every team
        /// of the hospital is returned, sorted by Description.
        /// </summary>
        internal IEnumerable<TeamItem> GetTeamList(string hospitalId)
        {
            using (var connection = new SqlConnection(this.ConnectionString))
            {
                return connection.Query<TeamItem>(@"	select 
		Team, 
		[Description],
		HospitalId,
		DepartmentId,
		TeamMasterId
	from aldavo.dbo.TeamMaster
	where HospitalId = @HospitalId
	order by [Description]",
	                    new { HospitalId = hospitalId }).ToList();
            }
        }

        /// <summary>
        /// Returns every team, active or not, except those hidden by the '~' rule.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public TeamsDataSet.TeamsDataTable GetAllTeams()
        {
            // A NULL Description also drops the row: SUBSTRING of NULL is NULL, and NULL <> '~' is
            // not true. For example, "~Old team" is left out and "Old team" is kept.
            String mySql = @"
SELECT [Team]
	,[Description]
	,[Active]
	,[DemClnFlag]
	,[HospitalID]
	,[DepartmentID]
	,[CreateDate]
	,[LastUpdate]
FROM [AldaVo].[dbo].[TeamMaster]
WHERE SUBSTRING([Description], 1, 1) <> '~'
ORDER BY Description";

            using (var connection = new SqlConnection(ConnectionString))
            using (var reader = connection.ExecuteReader(mySql, commandType: CommandType.Text))
            {
                var tbl = new DataTable();
                tbl.Load(reader);
                var ds = new TeamsDataSet.TeamsDataTable();
                // Rows are read into an untyped table first, then merged into the typed table,
                // which matches columns by name.
                ds.Merge(tbl);
                return ds;
            }
        }

        /// <summary>
        /// Matches the id anywhere in the team code. For example, "12" becomes "%12%" and matches
        /// "A123". A null id becomes "%%", which matches every non-null Team. Any '%' or '_' inside
        /// id acts as a LIKE wildcard.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public TeamsDataSet.TeamsDataTable GetTeamsWithTeamIDLike(string id)
        {
            String mySql = @"
SELECT [Team]
	,[Description]
	,[Active]
	,[DemClnFlag]
	,[HospitalID]
	,[DepartmentID]
	,[CreateDate]
	,[LastUpdate]
FROM [AldaVo].[dbo].[TeamMaster]
WHERE SUBSTRING([Description], 1, 1) <> '~'
	AND [Team] LIKE @Team
ORDER BY [Description]";

            using (var connection = new SqlConnection(ConnectionString))
            using (var reader = connection.ExecuteReader(
                sql: mySql,
                param: new {Team = "%" + id + "%"},
                commandType: CommandType.Text))
            {
                var tbl = new DataTable();
                tbl.Load(reader);
                var ds = new TeamsDataSet.TeamsDataTable();
                ds.Merge(tbl);
                return ds;
            }
        }

        /// <summary>
        /// Returns a SiteID for the team's hospital, or null when nothing matches. If the hospital
        /// has several sites, FirstOrDefault takes one, and with no ORDER BY the query does not fix
        /// which.
        /// </summary>
        public string GetSiteIdForTeam(string team)
        {
          string mySql = @"
SELECT
	hsl.SiteID
FROM
	HospitalSite_Lookup hsl
INNER JOIN
	TeamMaster tm ON hsl.HospitalID = tm.HospitalID
WHERE
	tm.Team = @team";

          using (var connection = new SqlConnection(ConnectionString))
            {
                // The anonymous object new {team} supplies the parameter named team, which binds
                // to @team in the query.
                return connection.Query<string>(
                sql: mySql,
                param: new {team},
                commandType: CommandType.Text)
                .FirstOrDefault();
                
            }
        }

        /// <summary>
        /// Lists the teams that any of the user's security groups grant. DISTINCT folds the
        /// duplicate row that appears when two of the user's groups grant the same team.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public TeamsDataSet.TeamsDataTable GetTeamsBySecurityGroups(string userId)
        {
            String mySql = @"
SELECT
	DISTINCT TS.Team, TM.Description
FROM
	TeamSecGroup TS
		INNER JOIN SecGroupMembers SM
			ON SM.SecGroupID = TS.SecGroupID
		INNER JOIN TeamMaster TM
			ON TM.Team = TS.Team
WHERE SM.RHA_ID = @UserID ORDER BY TM.Description";
            using (var connection = new SqlConnection(ConnectionString))
            using (var reader = connection.ExecuteReader(
                        mySql,
                        new {UserID = userId},
                        commandType: CommandType.Text))
            { 
                var tbl = new DataTable();
                tbl.Load(reader);
                var ds = new TeamsDataSet.TeamsDataTable();
                ds.Merge(tbl);
                return ds;
            }
        }

        /// <summary>
        /// Same access rule as GetTeamsBySecurityGroups, but a team is kept only if at least one
        /// RHA row has it as HomeTeam. COUNT(r.HomeTeam) skips the NULLs from unmatched LEFT JOIN
        /// rows, so a team with no home users counts 0 and is dropped. A team with three home users
        /// counts 3 and still yields one row because of the GROUP BY.
        /// </summary>
        public TeamsDataSet.TeamsDataTable GetTeamsBySecurityGroupsForQuality(string userId)
        {
            String mySql = @"
SELECT T.Team, T.Description
FROM TeamSecGroup TS
	INNER JOIN SecGroupMembers S
		ON S.SecGroupID = TS.SecGroupID
	INNER JOIN TeamMaster T
		ON TS.Team = T.Team
	LEFT JOIN RHA r ON t.Team = r.HomeTeam
WHERE S.RHA_ID = @UserID
GROUP BY T.Team, T.Description, r.HomeTeam
HAVING COUNT(r.HomeTeam) > 0
ORDER BY T.Description";
            using (var connection = new SqlConnection(ConnectionString))
            using (var reader = connection.ExecuteReader(
                        mySql,
                        new {UserID = userId},
                        commandType: CommandType.Text)
            )
            {
                var tbl = new DataTable();
                tbl.Load(reader);
                var ds = new TeamsDataSet.TeamsDataTable();
                ds.Merge(tbl);
                return ds;
            }
        }

        /// <summary>
        /// Returns the detail shape: team columns plus DepartmentName and HospitalName. The LEFT
        /// JOINs keep teams whose department or hospital has no match, with those names left null.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public TeamsDataSet.TeamDetailsDataTable GetTeams()
        {
            String mySql = @"
SELECT T.[Team]
	,T.[Description]
	,T.[Active]
	,T.[DemClnFlag]
	,T.[HospitalID]
	,T.[DepartmentID]
	,T.[CreateDate]
	,T.[LastUpdate]
	,D.DepartmentName
	,H.HospitalName
FROM [AldaVo].[dbo].[TeamMaster] T
LEFT JOIN DepartmentMaster D ON T.DepartmentID = D.DepartmentID
LEFT JOIN HospitalMaster H ON T.HospitalID = H.HospitalID
WHERE SUBSTRING(T.[Description], 1, 1) <> '~'
ORDER BY T.[Description]";

            using (var connection = new SqlConnection(ConnectionString))
            using (var reader = connection.ExecuteReader(
                                    sql: mySql,
                                    commandType: CommandType.Text))
            {
                var tbl = new DataTable();
                tbl.Load(reader);
                var ds = new TeamsDataSet.TeamDetailsDataTable();
                ds.Merge(tbl);
                return ds;
            }
        }

        /// <summary>
        /// Team is trimmed before it is returned. The '~' test runs on the trimmed Description, so
        /// " ~Team" is hidden here, whereas the other '~' filters would keep it.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public TeamsDataSet.TeamDetailsDataTable GetTeams(string hospitalId)
        {
            String mySql = @"
SELECT
	RTRIM(LTRIM(T.[Team])) as [Team]
	,T.[Description]
	,T.[Active]
	,T.[DemClnFlag]
	,T.[HospitalID]
	,T.[DepartmentID]
	,T.[CreateDate]
	,T.[LastUpdate]
	,D.DepartmentName
	,H.HospitalName
FROM [AldaVo].[dbo].[TeamMaster] T
	LEFT JOIN DepartmentMaster D
		ON T.DepartmentID = D.DepartmentID
	LEFT JOIN HospitalMaster H
		ON T.HospitalID = H.HospitalID
 WHERE SUBSTRING(RTRIM(LTRIM(T.[Description])), 1, 1) <> '~' AND T.HospitalID=@HospitalID
ORDER BY T.[Description]";
            using (var connection = new SqlConnection(ConnectionString))
            using (var reader = connection.ExecuteReader(
                                    mySql,
                                    new {HospitalID = hospitalId},
                                    commandType: CommandType.Text))
            {
                var tbl = new DataTable();
                tbl.Load(reader);
                var ds = new TeamsDataSet.TeamDetailsDataTable();
                ds.Merge(tbl);
                return ds;
            }
        }

        /// <summary>
        /// Returns the procedure's single value, or null when no row comes back. LINQ's
        /// SingleOrDefault throws if more than one row is returned.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public string GetHomeTeamDescriptionForUser(string userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<string>(
                    sql: "User_GetHomeTeamDescription",
                    param: new {UserID = userId},
                    commandType: CommandType.StoredProcedure)
                    .SingleOrDefault();
            }
        }

        /// <summary>
        /// Same null and single-row rules as GetHomeTeamDescriptionForUser, with the value read
        /// from Rha_GetUserHomeTeam.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public string GetHomeTeamIDForUser(string userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<string>(
                    sql: "Rha_GetUserHomeTeam",
                    param: new {UserID = userId},
                    commandType: CommandType.StoredProcedure)
                    .SingleOrDefault();
            }
        }

        /// <summary>
        /// Each row's first column is mapped to a string, and ToList materialises the rows before
        /// the connection is disposed.
        /// </summary>
        internal IEnumerable<string> GetTeamsForHospital(string hospitalId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<string>(
                    sql: "TeamMaster_GetHospitalTeams",
                    param: new { HospitalId = hospitalId },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Rows are mapped onto UserItemPair by column name. Columns with no matching member are
        /// ignored by Dapper.
        /// </summary>
        internal IEnumerable<UserItemPair> GetUsersForHospital(string hospitalId)
        {
            using (var connection = new SqlConnection(this.ConnectionString))
            {
                return connection.Query<UserItemPair>(
                    sql: "Rha_GetHospitalUsers", 
                    param: new { HospitalId = hospitalId }, 
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Returns true only when no team with teamId existed and the row was inserted. For
        /// example, adding "T1" when "T1" already exists returns false and writes nothing.
        /// CreateDate and LastUpdate come from the server clock.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public bool AddTeam(string teamId, string teamDescription, string teamActive, string teamDemClnFlag, string departmentId, string hospitalId)
        {
            const string sql = @"
DECLARE @MyCount smallint

SET @IsSuccess = 0
SET @MyCount = (SELECT COUNT(*) FROM TeamMaster where Team = @TeamID)

IF @MyCount = 0
BEGIN
	SET @IsSuccess = 1
	INSERT INTO [AldaVo].[dbo].[TeamMaster]
			   ([Team]
			   ,[Description]
			   ,[Active]
			   ,[DemClnFlag]
			   ,[HospitalID]
			   ,[DepartmentID]
			   ,[CreateDate]
			   ,[LastUpdate])
		 VALUES
			   (@TeamID
			   ,@Description
			   ,@Active
			   ,@DemClnFlag
			   ,@HospitalID
			   ,@DepartmentID
			   ,getdate()
			   ,getdate())
END";
            // AnsiString sends the values as varchar, not nvarchar, parameters.
            var p = new DynamicParameters();
            p.Add("TeamID", teamId, DbType.AnsiString);
            p.Add("Description", teamDescription, DbType.AnsiString);
            p.Add("Active", teamActive, DbType.AnsiString);
            p.Add("DemClnFlag", teamDemClnFlag, DbType.AnsiString);
            p.Add("HospitalID", hospitalId, DbType.AnsiString);
            p.Add("DepartmentID", departmentId, DbType.AnsiString);
            // IsSuccess is declared as an output parameter so the batch can report the existence
            // check back to C#.
            p.Add("IsSuccess", dbType:DbType.Boolean, direction:ParameterDirection.Output);

            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute(sql, p);
                // The output value can be read only after Execute has run the batch.
                return p.Get<bool>("IsSuccess");
            }
        }

        /// <summary>
        /// Deletes every TeamMaster row whose Team equals teamId. Zero matches is not treated as an
        /// error.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public void Delete(string teamId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute(
                    sql:"DELETE FROM TeamMaster WHERE Team=@TeamID",
                    param: new { teamID = teamId });
            }
        }

        /// <summary>
        /// Changes a team's fields and may rename it from teamId to addedTeam, repointing
        /// FlagMaster rows in the same transaction. Returns false when the new id belongs to
        /// another team, or when any exception was caught and rolled back; callers cannot tell
        /// these two cases apart.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public bool Update(string teamId, string addedTeam, string teamDescription, string teamActive, string teamDemClnFlag, string departmentId, string hospitalId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                // BeginTransaction needs an open connection, so the connection is opened here and
                // not left for Dapper to open.
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        // The collision check runs only for a rename. When teamId equals
                        // addedTeam, @MyCount is forced to 0 so the team does not collide with
                        // itself. IsSuccess means "no collision", not "a row changed", so an
                        // unknown teamId still returns true.
                        string sql = @"DECLARE @MyCount smallint

                                    SET @IsSuccess = 0

                                    IF @TeamID <> @NewTeamID
                                    BEGIN
	                                    SET @MyCount = (SELECT COUNT(*) FROM TeamMaster where Team = @NewTeamID)
                                    END

                                    IF @TeamID = @NewTeamID
                                    BEGIN
	                                    SET @MyCount = 0
                                    END

                                    IF @MyCount = 0
                                    BEGIN
                                    UPDATE [AldaVo].[dbo].[TeamMaster]
                                       SET [Team] = @NewTeamID
                                          ,[Description] = @Description
                                          ,[Active] = @Active
                                          ,[DemClnFlag] = @DemClnFlag
                                          ,[HospitalID] = @HospitalID
                                          ,[DepartmentID] = @DepartmentID
                                          ,[LastUpdate] = getdate()
                                     WHERE Team = @TeamID

	                                    SET @IsSuccess = 1
                                    END";
                        var p = new DynamicParameters();
                        p.Add("TeamID", teamId, DbType.AnsiString);
                        p.Add("NewTeamID", addedTeam, DbType.AnsiString);
                        p.Add("Description", teamDescription, DbType.AnsiString);
                        p.Add("Active", teamActive, DbType.AnsiString);
                        p.Add("DemClnFlag", teamDemClnFlag, DbType.AnsiString);
                        p.Add("HospitalID", hospitalId, DbType.AnsiString);
                        p.Add("DepartmentID", departmentId, DbType.AnsiString);
                        p.Add("IsSuccess", dbType: DbType.Boolean, direction: ParameterDirection.Output);
                        connection.Execute(
                            sql:sql,
                            param: p,
                            transaction:transaction);
                        // On a collision nothing has been written, so committing the empty
                        // transaction just ends it before returning false.
                        if (!p.Get<bool>("IsSuccess"))
                        {
                            transaction.Commit();
                            return false;
                        }

                        // Update Teams in the FlagMaster table
                        sql = @"UPDATE FlagMaster
	                            SET Team = @NewTeamID,
	                            LastUpdate = getdate()
                            WHERE Team = @TeamID";
                        // If the team is getting updated, we want to keep all of our FlagMaster Entries
                        connection.Execute(
                            sql:sql,
                            param: new { TeamID = teamId, NewTeamID = addedTeam },
                            transaction:transaction);
                        // The TeamMaster update and the FlagMaster repointing commit together, so
                        // flags never point at a team id that no longer exists.
                        transaction.Commit();
                        return true;
                    }
                    catch
                    {
                        // Any failure in either statement undoes both, and the exception is
                        // swallowed in favour of returning false.
                        transaction.Rollback();
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns users linked to the team through the Rha_GetUsersMatchingTeam procedure, falling
        /// back to inline SQL if the procedure call throws.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public DataTable GetUsersForTeam(string teamId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                try
                {
                    using (var reader = connection.ExecuteReader(
                                "Rha_GetUsersMatchingTeam",
                                new { teamID = teamId },
                                commandType: CommandType.StoredProcedure))
                    {
                        var tbl = new DataTable();
                        tbl.Load(reader);
                        return tbl;
                    }
                }
                catch
                {
                    // The fallback returns only the RHA_ID column of users whose HomeTeam equals
                    // teamId. An exception here reaches the caller.
                    using (var reader = connection.ExecuteReader(
                                "SELECT RHA_ID FROM RHA WHERE HomeTeam=@TeamID",
                                new { teamID = teamId },
                                commandType: CommandType.Text))
                    {
                        var tbl = new DataTable();
                        tbl.Load(reader);
                        return tbl;
                    }
                }
            }
        }

        /// <summary>
        /// The INNER JOIN drops users whose HomeTeam has no TeamMaster row. The LEFT JOIN leaves
        /// ACAcctNo and ACPinno null for users with no ACAcctPin row. Under SQL Server's default
        /// null handling, FullName is null when either name part is null.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public DataTable GetUsersMatchingHospital(string hospitalId)
        {
            String mySql = @"
SELECT R.[RHA_ID]
	,R.[PIN]
	,R.[Active]
	,R.[FirstName]
	,R.[LastName]
	,R.[Phone]
	,R.[LastUsedDate]
	,R.[HomeTeam]
	,R.[CreateDate]
	,R.[LastUpdate]
	,T.[Description] AS HomeTeamDescription
	,P.ACAcctNo
	,P.ACPinno
	,R.[LastName] + ', ' + R.[FirstName] AS FullName
FROM [AldaVo].[dbo].[RHA] R
INNER JOIN TeamMaster T ON R.HomeTeam = T.Team
LEFT JOIN ACAcctPin P ON R.RHA_ID = P.RHA_ID
WHERE T.HospitalID = @HospitalID
ORDER BY R.[LastName]
	,R.[FirstName]";

            using (var connection = new SqlConnection(ConnectionString))
            using (var reader = connection.ExecuteReader(
                            sql:mySql,
                            param: new {HospitalID = hospitalId},
                            commandType: CommandType.Text))
            {
                var tbl = new DataTable();
                tbl.Load(reader);
                return tbl;
            }
        }

        /// <summary>
        /// Returns every team of the hospital, including inactive and '~' teams, as an untyped
        /// DataTable.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public DataTable GetTeamsMatchingHospital(string hospitalId)
        {
            String mySql = @" SELECT [Team]
      ,[Description]
      ,[Active]
      ,[DemClnFlag]
      ,[HospitalID]
      ,[DepartmentID]
      ,[CreateDate]
      ,[LastUpdate]
  FROM [Aldavo].[dbo].[TeamMaster] WHERE HospitalID = @HospitalID
	ORDER BY [Description]";

            using (var connection = new SqlConnection(ConnectionString))
            using (var reader = connection.ExecuteReader(
                            sql: mySql,
                            param: new { HospitalID = hospitalId },
                            commandType: CommandType.Text))
            { 
                var tbl = new DataTable();
                tbl.Load(reader);
                return tbl;
            }
        }

        internal string GetFlagValueForTeam(int trackingNumber, string flagName)
        {
            // A '_ALLTEAMS' row for the flag takes precedence over the team's own row, because
            // COALESCE returns the first non-null value. The team comes from the tranteam column
            // of the aldavo row with the given tracking number. If neither row exists, or both
            // values are null, the result is the string 'false', so callers always get a string
            // back.
            var sql = @"SELECT COALESCE(
    (SELECT value_1
     FROM flagmaster
     WHERE team = '_ALLTEAMS'
       AND Flag = @FlagName),

    (SELECT value_1
     FROM flagmaster
     WHERE team = (
         SELECT tranteam
         FROM aldavo
         WHERE trackno = @TrackingNumber
     )
       AND Flag = @FlagName),

    'false'
)";
            using (var connection = new SqlConnection(this.ConnectionString))
            {
                // Each inner SELECT must return at most one row. If several flagmaster or aldavo
                // rows match, SQL Server raises an error, and it reaches the caller.
                return connection.Query<string>(sql, new { TrackingNumber = trackingNumber, FlagName = flagName }).FirstOrDefault();
            }
        }
        #endregion
    } 
} 
