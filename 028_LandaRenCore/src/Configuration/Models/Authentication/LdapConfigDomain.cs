namespace LandaRen.Core.Configuration.Models.Authentication
{
    /// <summary>
    /// One directory server that sign-in may try; Id is what LdapConfigSettings.ProcessOrder lists.
    /// </summary>
    public class LdapConfigDomain
    {
        public int Id { get; set; }
        public string Server { get; set; }
        public LdapAuthenticationType Type { get; set; }
        public bool Enabled { get; set; }
    }

    public class LdapConfigSettings
    {
        /// <summary>
        /// Domain ids in the order they are tried.
        /// </summary>
        public int[] ProcessOrder { get; set; }

        /// <summary>
        /// Whether a wrong password on one domain goes on to the next domain.
        /// </summary>
        public bool AllowFailoverOnPasswordIncorrect { get; set; }

        public bool EnhancedLogging { get; set; }
    }
}
