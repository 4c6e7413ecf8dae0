using System;

namespace eDocument.Core.Private
{
    /// <summary>The kind of installation an API runs as; the numbers are those the licence routes answer.</summary>
    public enum LicensingInstallationType
    {
        Cloud = 0,
        OnPremise = 1
    }

    /// <summary>
    /// Describes an API installation asking for the licence of a key. An on-premise API sends it to the master
    /// licence API, which answers with the licence information.
    /// </summary>
    public class LicenseRequest
    {
        public string LicenseKey { get; set; }
        public string AdminUserEmail { get; set; }
        public LicensingInstallationType InstallationType { get; set; }
        public string ApiVersion { get; set; }
        public string MachineName { get; set; }
        public DateTime RequestedOn { get; set; }
    }
}
