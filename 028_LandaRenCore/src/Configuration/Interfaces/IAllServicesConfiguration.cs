using LandaRen.Core.Configuration.Models.Authentication;

namespace LandaRen.Core.Configuration.Interfaces
{
    /// <summary>
    /// Only the order field id and the LDAP object have setters; the rest are read-only here. The
    /// JSON and object forms of the LDAP settings are separate members, and this contract does not
    /// keep them in step.
    /// </summary>
    public interface IAllServicesConfiguration
    {
        /// <summary>
        /// Custom field id used for epic order id
        /// </summary>
        int CustomFieldId_EpicOrderId { get; set; }

        /// <summary>
        /// Json value of LDAP configuration
        /// </summary>
        string GlobalLdapConfigJson { get; }
        
        /// <summary>
        /// Determines if all fields must be filled in when using a Patient search
        /// </summary>
        bool IsPatientSearchEnforceMinimumFields { get; }
        
        /// <summary>
        /// JSON containing the 32bit-254 Toolbar Item standard field numbers and names for quick lookup
        /// </summary>
        string StandardFieldNamesJson { get;}
        
        /// <summary>
        /// Endpoint for the new Trace Api backend
        /// </summary>
        string TraceApiUrl { get; }
        
        /// <summary>
        /// Determines if we should use fulltext indexes when performing patient searches
        /// </summary>
        bool UseFullTextIndexing { get; }

        /// <summary>
        /// LDAP config object for LDAP login
        /// </summary>
        LdapConfig GlobalLdapConfig { get; set; }

    }
}
