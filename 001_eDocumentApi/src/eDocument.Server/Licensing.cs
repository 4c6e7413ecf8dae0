using System;
using System.Threading.Tasks;

namespace eDocument.Server
{
    /// <summary>The licence information of a customer.</summary>
    public class LicenseInfo
    {
        /// <summary>Licensed modules separated by '|'.</summary>
        public string Modules { get; set; }
    }

    public class LicenseHandler
    {
        public Task<LicenseInfo> GetLicenseInfo(string customerUsername, bool useCache)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>The master licence API.</summary>
    public interface ILicenseInfoProvider
    {
    }

    public class LicenseInfoProvider : ILicenseInfoProvider
    {
    }
}
