/*
 * Reads and maintains hospital, department and team master records in SQL Server through Dapper,
 * with every method opening its own connection from the stored connection string. Read methods
 * either load rows into ADO.NET tables, copying them into typed HospitalDataSet tables with Merge,
 * or map them to objects and single strings. GetHospitalInfrastructure fills three tables of one
 * HospitalDataSet over a single connection and runs the department query once per hospital row.
 * Update and Delete run several statements in one transaction, so that a hospital ID change or
 * removal reaches HospitalMaster and the tables that reference it together or not at all.
 */
namespace Trace.Common.Setup.DataAccess
{
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using Dapper;
    using Models;
    using LandaRen.Core.Utilities;

    /// <summary>
    /// Holds no state other than the connection string, so one instance can serve repeated calls;
    /// each method creates and disposes its own SqlConnection.
    /// </summary>
    public class HospitalDataAccess
    {
        public HospitalDataAccess(string connectionString)
        {
            // Stores the result of SanitizeConnectionString rather than the raw argument, so every
            // query below uses that processed form.
            ConnectionString = connectionString.SanitizeConnectionString();
        }

        /// <summary>
        /// The setter is public, so a value assigned here after construction skips the sanitizing
        /// step and is used by all later calls.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Adds a table to the caller's DataSet instead of returning one, so ds must not be null;
        /// calling it twice on the same DataSet throws, because table names in a DataSet must be
        /// unique.
        /// </summary>
        public void GetHospitalList(ref DataSet ds)
        {
            const string sql =
                "SELECT HospitalID, HospitalName FROM HospitalMaster ORDER BY HospitalName";

            // Dapper opens the closed connection for the reader; disposing the reader first and
            // then the connection releases both.
            using (var con = new SqlConnection(ConnectionString))
            using (var reader = con.ExecuteReader(sql, commandType: CommandType.Text))
            {
                var table = new DataTable();
                table.Load(reader);
                // The name lets callers fetch the result as ds.Tables["HospitalList"].
                table.TableName = "HospitalList";
                ds.Tables.Add(table);
            }
        }

        /// <summary>
        /// Returns all hospitals in the database
        /// </summary>
        /// <returns>A hospitals dataset</returns>
        public HospitalDataSet.HospitalsDataTable GetHospitals()
        {
            const string sql =
                "SELECT HospitalID, HospitalName FROM HospitalMaster ORDER BY HospitalName";

            using (var con = new SqlConnection(ConnectionString))
            using (var reader = con.ExecuteReader(sql, commandType: CommandType.Text))
            {
                // The rows are loaded into an untyped table first; Merge then copies them into the
                // typed table by matching column names, so the SELECT column names must match
                // HospitalsDataTable.
                var data = new DataTable();
                data.Load(reader);
                var hospitals = new HospitalDataSet.HospitalsDataTable();
                hospitals.Merge(data);
                return hospitals;
            }
        }

        /// <summary>
        /// Unlike the DataTable methods, this maps each row to HospitalItem by column name, also
        /// returns HospitalMasterId, and leaves out the IDs 'SC' and 'MCO'.
        /// </summary>
        public IEnumerable<HospitalItem> GetHospitalItems()
        {
            const string sql =
                "SELECT HospitalMasterId, HospitalID, HospitalName FROM HospitalMaster WHERE HospitalID NOT IN ('SC', 'MCO') ORDER BY HospitalName";

            using (var con = new SqlConnection(ConnectionString))
            {
                // Dapper's Query buffers all rows by default, so the list is complete before the
                // using block disposes the connection.
                return con.Query<HospitalItem>(sql, commandType: CommandType.Text).ToList();
            }
        }

        /// <summary>
        /// Gets all hospitals where a user is assigned
        /// </summary>
        /// <param name="userId">The user identifier</param>
        /// <returns>A set of hospitals</returns>
        public HospitalDataSet.HospitalsDataTable GetHospitalsForUser(string userId)
        {
            // Looks up the user's HomeTeam in RHA, collects the HospitalID of every TeamMaster row
            // for that team, and returns the matching hospitals. There is no ORDER BY, so row
            // order is unspecified. An unknown userId makes the inner query NULL, and the result
            // is an empty table.
            const string sql = @"SELECT HospitalID
	,HospitalName
FROM HospitalMaster
WHERE HospitalID IN (
		SELECT HospitalID
		FROM TeamMaster
		WHERE Team = (
				SELECT HomeTeam
				FROM RHA
				WHERE RHA_ID = @userId
				)
		)";

            using (var con = new SqlConnection(ConnectionString))
            using (var reader = con.ExecuteReader(sql, new { userId }, commandType: CommandType.Text))
            {
                var data = new DataTable();
                data.Load(reader);
                var hospitals = new HospitalDataSet.HospitalsDataTable();
                hospitals.Merge(data);
                return hospitals;
            }
        }

        public HospitalDataSet.HospitalsDataTable GetCustomerHospitals()
        {
            // Uses the same three-ID exclusion as GetHospitalInfrastructure, which is one ID more
            // than GetHospitalItems leaves out.
            const string sql =
                "SELECT HospitalID, HospitalName FROM HospitalMaster WHERE HospitalID NOT IN ('1234567', 'SC', 'MCO') ORDER BY HospitalName";

            using (var con = new SqlConnection(ConnectionString))
            using (var reader = con.ExecuteReader(sql, commandType: CommandType.Text))
            {
                var data = new DataTable();
                data.Load(reader);
                var hospitals = new HospitalDataSet.HospitalsDataTable();
                hospitals.Merge(data);
                return hospitals;
            }
        }

        public string GetDepartmentDescription(string hospitalId, string departmentId)
        {
            const string sql =
                "SELECT DepartmentName FROM DepartmentMaster WHERE HospitalID = @HospitalID AND DepartmentID = @DepartmentID";

            using (var con = new SqlConnection(ConnectionString))
            {
                // SingleOrDefault returns null when no department matches the hospital and
                // department pair, and throws InvalidOperationException if more than one row
                // matches. The two lookups below behave the same way.
                return con.Query<string>(sql, new { HospitalID = hospitalId, DepartmentID = departmentId }, commandType: CommandType.Text).SingleOrDefault();
            }
        }

        public string GetHospitalDescription(string hospitalId)
        {
            const string sql =
                "SELECT HospitalName FROM HospitalMaster WHERE HospitalID = @HospitalID";

            using (var con = new SqlConnection(ConnectionString))
            {
                return con.Query<string>(sql, new { HospitalID = hospitalId }, commandType: CommandType.Text).SingleOrDefault();
            }
        }

        public string GetTeamDescription(string team)
        {
            const string sql =
                "SELECT Description FROM TeamMaster WHERE Team = @TeamID";

            using (var con = new SqlConnection(ConnectionString))
            {
                return con.Query<string>(sql, new { TeamID = team }, commandType: CommandType.Text).SingleOrDefault();
            }
        }

        public HospitalDataSet GetHospitalInfrastructure()
        {
            var ds = new HospitalDataSet();
            const string sql =
                "SELECT HospitalID, HospitalName FROM HospitalMaster WHERE HospitalID NOT IN ('1234567', 'SC', 'MCO') ORDER BY HospitalName";

            using (var con = new SqlConnection(ConnectionString))
            {
                // One connection serves all three queries. Each reader is disposed before the next
                // query starts, because a SqlConnection without multiple active result sets cannot
                // hold two open readers.
                using (var reader = con.ExecuteReader(sql, commandType: CommandType.Text))
                {
                    var data = new DataTable();
                    data.Load(reader);
                    ds.Hospitals.Merge(data);
                }

                // Issues one department query per hospital, so 20 hospitals mean 20 round trips,
                // each merged into ds.Departments in turn. The loop enumerates Hospitals but only
                // changes Departments.
                foreach (HospitalDataSet.HospitalsRow row in ds.Hospitals)
                {
                    const string dpSql = "SELECT HospitalID, DepartmentID, DepartmentName FROM DepartmentMaster WHERE HospitalID=@HospitalID";
                    using (var reader = con.ExecuteReader(dpSql, new { HospitalID = row.HospitalID }, commandType: CommandType.Text))
                    {
                        var data = new DataTable();
                        data.Load(reader);
                        ds.Departments.Merge(data);
                    }
                }

                // Teams are loaded for all hospitals, not only those in ds.Hospitals. It keeps
                // rows whose Active is 'Y' and whose trimmed Description does not start with '~'.
                // A NULL Description makes the comparison unknown, so those teams are dropped as
                // well.
                const string teamSql = "SELECT Team, HospitalID, DepartmentID, Description FROM TeamMaster WHERE Active='Y' AND SUBSTRING(RTRIM(LTRIM([Description])), 1, 1) <> '~'";
                using (var reader = con.ExecuteReader(teamSql, commandType: CommandType.Text))
                {
                    var data = new DataTable();
                    data.Load(reader);
                    ds.Teams.Merge(data);
                }
            }

            return ds;
        }

        /// <summary>
        /// Updates a hospital
        /// </summary>
        /// <param name="hospitalId">The hospital identifier</param>
        /// <param name="updateHospitalId">The updated hospital identifier</param>
        /// <param name="updateHospitalName">The updated hospital name</param>
        /// <returns>A flag indicating whether the hospital was updated or not</returns>
        public bool Update(string hospitalId, string updateHospitalId, string updateHospitalName)
        {
            using (var con = new SqlConnection(ConnectionString))
            {
                con.Open();
                using (var tran = con.BeginTransaction())
                {
                    try
                    {
                        // When the ID changes and the new ID already exists, nothing is updated
                        // and @IsSuccess stays 0; otherwise the row gets the new ID and name and
                        // @IsSuccess becomes 1. For example, renaming A to B while B exists yields
                        // false, while keeping A as A only changes the name.
                        var sql = @"DECLARE @DoNotProcess bit;

SET @DoNotProcess = 0;
SET @IsSuccess = 0

IF @HospitalID <> @NewHospitalID
BEGIN
    IF EXISTS (SELECT 1 FROM Aldavo.dbo.HospitalMaster WHERE HospitalID = @NewHospitalID) -- New hospital ID already exists
        SET @DoNotProcess = 1;
END

IF @HospitalID = @NewHospitalID
BEGIN
	SET @DoNotProcess = 0;  --  Doing a simple update
END

IF @DoNotProcess = 0        -- Need to process the update and change name and hospital ID
BEGIN
    UPDATE [Aldavo].[dbo].[HospitalMaster]
       SET [HospitalID] = @NewHospitalID
          ,[HospitalName] = @NewHospitalName
     WHERE HospitalID = @HospitalID;

	    SET @IsSuccess = 1;
END";
                        var request = new DynamicParameters();
                        request.Add("HospitalID", hospitalId, DbType.AnsiString, ParameterDirection.Input);
                        request.Add("NewHospitalID", updateHospitalId, DbType.AnsiString, ParameterDirection.Input);
                        request.Add("NewHospitalName", updateHospitalName, DbType.AnsiString, ParameterDirection.Input);
                        // The output parameter is declared without a value and read back with Get
                        // once Execute returns.
                        request.Add("IsSuccess", dbType: DbType.Boolean, direction: ParameterDirection.Output);

                        con.Execute(sql, request, tran, commandType: CommandType.Text);

                        var success = request.Get<bool>("IsSuccess");

                        // Commits the unchanged transaction and returns false, so dependent tables
                        // keep the old ID whenever the master row was not updated.
                        if (!success)
                        {
                            tran.Commit();
                            return false;
                        }

                        // TeamMaster, DepartmentMaster and FlagMaster rows that still hold the old
                        // ID move to the new one inside the same transaction, so a failure in any
                        // step also undoes the master update.
                        sql = @"UPDATE TeamMaster
	SET HospitalID = @NewHospitalID,
	LastUpdate = getdate()
WHERE HospitalID = @HospitalID";

                        con.Execute(sql, new { HospitalID = hospitalId, NewHospitalID = updateHospitalId }, tran,
                                    commandType: CommandType.Text);

                        sql = @"UPDATE DepartmentMaster
	SET HospitalID = @NewHospitalID
WHERE HospitalID = @HospitalID";

                        con.Execute(sql, new { HospitalID = hospitalId, NewHospitalID = updateHospitalId }, tran,
                                    commandType: CommandType.Text);

                        sql = @"UPDATE FlagMaster
	SET HospitalID = @NewHospitalID,
	LastUpdate = getdate()
WHERE HospitalID = @HospitalID";

                        con.Execute(sql, new { HospitalID = hospitalId, NewHospitalID = updateHospitalId }, tran,
                                    commandType: CommandType.Text);

                        tran.Commit();
                        return true;
                    }
                    catch (System.Exception)
                    {
                        tran.Rollback();
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes a specified hospital
        /// </summary>
        /// <param name="hospitalId">The hospital identifier</param>
        public void Delete(string hospitalId)
        {
            using (var con = new SqlConnection(ConnectionString))
            {
                con.Open();
                using (var tran = con.BeginTransaction())
                {
                    try
                    {
                        // Deletes the master row first, then clears HospitalID and stamps
                        // LastUpdate on its teams, all in one transaction.
                        const string deleteHospitalSql = @"DELETE FROM HospitalMaster WHERE HospitalID = @HospitalID";
                        con.Execute(deleteHospitalSql, new { HospitalID = hospitalId }, tran, commandType: CommandType.Text);

                        const string detachTeamsSql = "UPDATE TeamMaster SET HospitalID = null, LastUpdate = getdate() WHERE HospitalID = @HospitalID";
                        con.Execute(detachTeamsSql, new { HospitalID = hospitalId }, tran, commandType: CommandType.Text);
                        tran.Commit();
                    }
                    catch (System.Exception)
                    {
                        tran.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new hospital
        /// </summary>
        /// <param name="hospitalId">The hospital identifier</param>
        /// <param name="hospitalName">The hospital name</param>
        /// <returns>True when the operation is successful</returns>
        public bool AddHospital(string hospitalId, string hospitalName)
        {
            // The count check and the insert run as one batch without an explicit transaction; an
            // existing ID turns the batch into a no-op rather than an error.
            const string sql = @"
DECLARE @MyCount smallint

SET @MyCount = (SELECT COUNT(*) FROM HospitalMaster where HospitalID = @HospitalID)

IF @MyCount = 0
BEGIN
	INSERT INTO [Aldavo].[dbo].[HospitalMaster]
           ([HospitalID]
           ,[HospitalName])
     VALUES
           (@HospitalID
           ,@HospitalName)
END";

            using (var con = new SqlConnection(ConnectionString))
            {
                // Execute opens the closed connection itself, so no Open call is needed here.
                con.Execute(sql, new { HospitalID = hospitalId, HospitalName = hospitalName }, commandType: CommandType.Text);
            }

            return true;
        }
    }
}
