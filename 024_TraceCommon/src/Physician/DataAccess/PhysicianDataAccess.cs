/*
 * Reads and writes physician fax records and searches physicians by name prefix against SQL Server
 * through Dapper. Every method opens its own connection from the stored connection string and
 * disposes it before returning, so the class holds no state beyond that string and calls may come
 * in any order. The fax methods run stored procedures, and the name search runs inline SQL.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Trace.Common.Physician.Models;
using Trace.Common.Vendors.Docubee.Models;

namespace Trace.Common.Physician.DataAccess
{
    public class PhysicianDataAccess
    {
        private readonly string connectionString;

        #region Constructors & Destructors

        public PhysicianDataAccess(string connection)
        {
            connectionString = connection;
        }

        #endregion

        #region Methods

        internal List<FaxNameItem> GetFaxList()
        {
            using (var connection = new SqlConnection(connectionString))
            {
                // ToList reads every row into memory before the using block closes the connection.
                return connection.Query<FaxNameItem>("Physician_GetFaxList",
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        public void InsertPhysicianFax(string physician, string fax)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                // Dapper sends each property name of the anonymous object as a parameter of the
                // procedure (@physician and @fax), so renaming these locals changes the parameter
                // names that are sent.
                connection.Execute("Physician_InsertFax",
                    new {physician, fax},
                    commandType: CommandType.StoredProcedure);
            }
        }

        internal void DeletePhysician(int physicianId)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Execute("Physician_Delete",
                    new { physicianId },
                    commandType: CommandType.StoredProcedure);
            }
        }

        public void UpdateFaxNumber(int physicianId, string fax)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Execute("Physician_UpdateFax",
                    new { physicianId, fax },
                    commandType: CommandType.StoredProcedure);
            }
        }

        internal List<TracePatientPhysicianMatchItem> GetPhysicianMatchList(string firstName, string lastName)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                // This is a prefix match. For example, firstName "Jo" with lastName "" becomes
                // LIKE 'Jo%' and LIKE '%', which returns up to 250 physicians whose first name
                // starts with Jo and who have both a mobile phone and an email. Under SQL Server's
                // default null concatenation, a null argument makes the pattern NULL, so no rows
                // match. Mrn is always NULL in these results.
                var sql = @"SELECT TOP (250) 
	FirstName + ' ' + LastName AS [Name],
	NULL as Mrn,
	Email,
	PhoneMobile as Phone
  FROM [aldavo].[dbo].[Physician]
	WHERE FirstName LIKE @FirstName + '%' and LastName LIKE @LastName + '%' 
		and PhoneMobile is not null
		and Email is not null	
	order by FirstName, LastName";

                return connection.Query<TracePatientPhysicianMatchItem>(sql,
                    new { FirstName = firstName, LastName = lastName },
                    commandType: CommandType.Text).ToList();
            }
        }
        #endregion
    }
}
