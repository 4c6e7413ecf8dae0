/*
 * Holds LDAP settings and a domain list read from JSON, where both properties are required, and
 * returns enabled domains sorted by their position in the ProcessOrder array.
 */
using System.Collections.Generic;
using System.Linq;

namespace LandaRen.Core.Configuration.Models.Authentication
{
    public class LdapConfig
    {
        [Newtonsoft.Json.JsonRequired]
        public LdapConfigSettings Configuration { get; set; }
        
        [Newtonsoft.Json.JsonRequired]
        public List<LdapConfigDomain> Domains { get; set; }

        public List<LdapConfigDomain> GetEnabledDomainsByProcessOrder()
        {
            // A domain whose Id is missing from ProcessOrder gets index -1 and sorts before all
            // listed domains.
            return Domains.OrderBy(x => System.Array.IndexOf(Configuration.ProcessOrder, x.Id)).Where(x => x.Enabled).ToList();
        }

        public bool IsConfigurationValid()
        {
            if (Domains != null && Configuration != null && Domains.Count > 0 && Configuration.ProcessOrder.Length != 0)
                return true;
            return false;
        }
    }
}
