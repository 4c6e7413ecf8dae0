/*
 * Applies physician rules on top of the repository. Add-or-update first validates the input, then
 * looks for an existing row by ExternalId and FacilityId. If one is found, it updates that row,
 * reusing its id; otherwise it creates a new one. Delete only asks the repository to hide the
 * record and rejects ids below 1. Reads pass through unchanged.
 */
using System.Threading.Tasks;
using Trace.Integration.Lib.Api.Models;
using Trace.Integration.Lib.Api.Physicians.Data;
using LandaRen.Core;

namespace Trace.Integration.Lib.Api.Physicians
{
    public class PhysiciansService
    {
        private IPhysiciansDataRepository _physiciansData { get; set; }

        public PhysiciansService(IPhysiciansDataRepository data)
        {
            _physiciansData = data;
        }

        /// <summary>
        /// Returns null for a null or invalid physician, without touching the database. For
        /// example, if ExternalId "A1" with FacilityId 5 is already stored as id 12, PhysicianId is
        /// set to 12 and the update's int result is returned.
        /// </summary>
        public async Task<int?> AddUpdatePhysicianAsync(Physician physician)
        {
            if (physician == null) { return null; }
            if (!Validate(physician)) { return null; }

            var foundPhysician = await GetPhysicianByExternalIdAndFacilityCodeAsync(physician);

            if (foundPhysician != null) //update the previously inserted physician
            {
                // This overwrites PhysicianId on the caller's own object, so after an update the
                // caller sees the stored id.
                physician.PhysicianId = foundPhysician.PhysicianId;
                return await _physiciansData.UpdatePhysicianAsync(physician);
            }

            //create new
            return await _physiciansData.CreatePhysicianAsync(physician);
        }

        public async Task<Physician> GetPhysicianAsync(int physicianId)
        {
            return await _physiciansData.GetPhysicianAsync(physicianId);
        }

        public async Task<Physician> GetPhysicianByExternalIdAndFacilityCodeAsync(Physician physician)
        {
            return await _physiciansData.GetPhysicianByExternalIdAndFacilityIdAsync(physician);
        }

        public async Task<bool> DeletePhysicianAsync(int physicianIdentifier)
        {
            // Ids of 0 or below return false without calling the repository. Deletion is a hide,
            // so the row is not removed.
            if (physicianIdentifier < 1) { return false; }

            return await _physiciansData.HidePhysicianAsync(physicianIdentifier);
        }

        /// <summary>
        /// These are presence checks only. string.IsNullOrEmpty lets whitespace-only names, city or
        /// state pass, such as " ".
        /// </summary>
        public bool Validate(Physician physician)
        {
            if (physician.FacilityId < 1) { return false; }
            if (string.IsNullOrEmpty(physician.FirstName) || string.IsNullOrEmpty(physician.LastName)) { return false; }
            if (string.IsNullOrEmpty(physician.State) || string.IsNullOrEmpty(physician.City)) { return false; }

            return true;
        }
    }
}
