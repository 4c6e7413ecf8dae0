/*
 * Calls physician stored procedures through Dapper, opening one SqlConnection per call and
 * disposing it when the using block ends. Create and update each expect exactly one int row back.
 * Hide expects exactly one bool. Lookup by id allows zero or one row. Lookup by external id and
 * facility allows any number and keeps the first.
 */
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

using Dapper;

using Trace.Integration.Lib.Api.Models;

namespace Trace.Integration.Lib.Api.Physicians.Data
{
    public class PhysiciansDataAccess : IPhysiciansDataRepository
    {
        private string _connString { get; set; }

        public PhysiciansDataAccess(string connectionString)
        {
            _connString = connectionString;
        }

        public async Task<int> UpdatePhysicianAsync(Physician physician)
        {
            using (var conn = new SqlConnection(_connString))
            {
                // Every public property of Physician is sent as a procedure parameter. Single
                // throws if the procedure returns no row or more than one row.
                return (await conn.QueryAsync<int>("API_Physicians_Update",
                                                  physician,
                                                  commandType: System.Data.CommandType.StoredProcedure)).Single();
            }
        }

        public async Task<int> CreatePhysicianAsync(Physician physician)
        {
            using (var conn = new SqlConnection(_connString))
            {
                return (await conn.QueryAsync<int>("API_Physicians_Create",
                                   physician,
                                   commandType: System.Data.CommandType.StoredProcedure)).Single();
            }
        }

        /// <summary>
        /// An anonymous object is used so that only PhysicianId is sent to the procedure.
        /// </summary>
        public async Task<bool> HidePhysicianAsync(int physicianId)
        {
            var anon = new { PhysicianId = physicianId };
            using (var conn = new SqlConnection(_connString))
            {
                return (await conn.QueryAsync<bool>("API_Physicians_Hide",
                                                    anon,
                                                    commandType: System.Data.CommandType.StoredProcedure)).Single();
            }
        }

        public async Task<Physician> GetPhysicianAsync(int physicianId)
        {
            var anon = new { PhysicianId = physicianId }; 
            using (var conn = new SqlConnection(_connString))
            {
                // Returns null when no row matches, and throws if more than one does.
                return (await conn.QueryAsync<Physician>("API_Physicians_GetById", anon, commandType: System.Data.CommandType.StoredProcedure)).SingleOrDefault();
            }
        }

        public async Task<Physician> GetPhysicianByExternalIdAndFacilityIdAsync(Physician physician)
        {
            var anon = new { ExternalId = physician.ExternalId, FacilityId = physician.FacilityId };
            using (var conn = new SqlConnection(_connString))
            {
                // Only ExternalId and FacilityId are sent. When several rows match, the first is
                // returned without error. When none match, null is returned.
                return (await conn.QueryAsync<Physician>("API_Physicians_GetByExternalIdAndFacilityId", anon, commandType: System.Data.CommandType.StoredProcedure)).FirstOrDefault();

            }
        }
    }
}
