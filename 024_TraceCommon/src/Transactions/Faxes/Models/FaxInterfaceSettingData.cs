using System;

namespace Trace.Common.Transactions.Faxes.Models
{
    /// <summary>
    /// A row of FaxInterfaceSettings: one named setting of a fax interface.
    /// </summary>
    public class FaxInterfaceSettingData
    {
        public Guid SettingID { get; set; }
        public int InterfaceID { get; set; }
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    }
}
