namespace Trace.Common.Transactions.Faxes.Models
{
    /// <summary>
    /// A row of FaxInterfaceAccounts: a team's login at a fax provider.
    /// </summary>
    public class FaxInterfaceAccountData
    {
        public int AccountID { get; set; }
        public int FaxInterfaceID { get; set; }
        public string FaxInterfaceUserID { get; set; }
        public string FaxInterfacePassword { get; set; }
        public string TeamID { get; set; }
        public string DNIS { get; set; }
        public bool IsActive { get; set; }
        public bool IsDefaultSendingAccount { get; set; }
        public bool IsInvalid { get; set; }
        public string ExtendedInfo { get; set; }
    }
}
