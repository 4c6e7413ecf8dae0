using System.Threading.Tasks;
using Trace.Integration.Lib.Api.Models;

namespace Trace.Integration.Lib.Api.Physicians.Data
{
    public interface IPhysiciansDataRepository
    {
        Task<int> CreatePhysicianAsync(Physician physician);
        Task<int> UpdatePhysicianAsync(Physician physician);
        Task<bool> HidePhysicianAsync(int physicianId);
        Task<Physician> GetPhysicianAsync(int physicianId);
        Task<Physician> GetPhysicianByExternalIdAndFacilityIdAsync(Physician physician);
    }
}
