using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using LandaRen.Core.Utilities;
using Trace.Common.StandardFields.Models;

namespace Trace.Common.StandardFields.DataAccess
{
    /// <summary>
    /// Reads and writes the set-up of the standard patient fields (StandardFieldMetaData).
    /// </summary>
    public class StandardFieldDataAccess
    {
        private readonly string connectionString;

        public StandardFieldDataAccess(string connectionString)
        {
            this.connectionString = connectionString.SanitizeConnectionString();
        }

        /// <summary>
        /// The fields as set up for the team, or for the hospital or department given instead.
        /// </summary>
        public List<StandardFieldItem> GetStandardFieldDetails(string hospitalId, string departmentId, string teamId)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Query<StandardFieldItem>("StandardFieldMetaData_Retrieve",
                    new { HospitalID = hospitalId, DepartmentID = departmentId, Team = teamId },
                    commandType: CommandType.StoredProcedure).ToList();
            }
        }

        public List<StandardFieldMetaDataItem> GetAllFields()
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Query<StandardFieldMetaDataItem>("StandardFields_RetrieveAll", commandType: CommandType.StoredProcedure).ToList();
            }
        }

        /// <summary>
        /// Adds the items for the hospital, department or team in one transaction.
        /// </summary>
        public void Insert(string type, string typeId, Collection<StandardFieldItem> items)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var item in items)
                    {
                        connection.Execute("StandardFieldMetaData_Insert",
                            new { Type = type, TypeID = typeId, StandardFieldID = (int)item.StandardFieldID, item.IsRequired },
                            transaction, commandType: CommandType.StoredProcedure);
                    }

                    transaction.Commit();
                }
            }
        }

        public void Update(int standardFieldMetaDataId, bool isRequired)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Execute("StandardFieldMetaData_Update",
                    new { StandardFieldMetaDataID = standardFieldMetaDataId, IsRequired = isRequired },
                    commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Removes the whole set-up of the hospital, department or team.
        /// </summary>
        public void Delete(string type, string typeId)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Execute("StandardFieldMetaData_Delete", new { Type = type, TypeID = typeId }, commandType: CommandType.StoredProcedure);
            }
        }
    }
}
