/*
 * Reads and writes secure form records through three stored procedures using Dapper, opening and
 * disposing a new connection for each call. The connection string goes through
 * SanitizeConnectionString once, in the constructor, and is reused by every method. Create adds a
 * row keyed by the cloud form id, and GetByCloudId reads it back as a SecureFormItem whose
 * SecureFormID is the key SetDateReceived takes.
 */
using Dapper;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LandaRen.Core.Utilities;

namespace Trace.Common.Queues.DataAccess
{
	public class SecureFormDataAccess
	{
		private string ConnectionString { get; }

		public SecureFormDataAccess(string connectionString)
		{
			ConnectionString = connectionString.SanitizeConnectionString();
		}

		public void Create(int cloudSecureFormId, string requestingUserId, DateTime dateCreated, string method)
		{
			using (SqlConnection connection = new SqlConnection(ConnectionString))
			{
				connection.Open();
				// Dapper turns these property names into the procedure's parameter names, so
				// renaming one breaks the call.
				var parameters = new
				{
					RequestingUserId = requestingUserId,
					CloudSecureFormId = cloudSecureFormId,
					DateCreated = dateCreated,
					Method = method
				};

				connection.Execute("SecureForm_Create", parameters, commandType: CommandType.StoredProcedure);
			}
		}

		public SecureFormItem GetByCloudId(int cloudSecureFormId)
		{
			using (SqlConnection connection = new SqlConnection(ConnectionString))
			{
				connection.Open();
				var parameters = new
				{
					CloudSecureFormId = cloudSecureFormId
				};

				// Buffered reads every row before the connection is disposed; FirstOrDefault keeps
				// the first row and gives null when none match.
				return connection
					.Query<SecureFormItem>("SecureForm_GetByCloudId", parameters, commandType: CommandType.StoredProcedure, buffered: true)
					.FirstOrDefault();
			}
		}

		public void SetDateReceived(int secureFormId, DateTime dateReceived)
		{
			using (SqlConnection connection = new SqlConnection(ConnectionString))
			{
				connection.Open();
				var parameters = new
				{
					SecureFormId = secureFormId,
					DateReceived = dateReceived
				};

				connection.Execute("SecureForm_SetDateReceived", parameters, commandType: CommandType.StoredProcedure);
			}
		}
	}
}
