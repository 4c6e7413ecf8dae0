/*
 * One requirement rule: a worklist name, a trigger field, and the actions that run when the
 * trigger fires and are reset when it does not.
 */
using System.Collections.Generic;

namespace Trace.Common.Patients.Rules
{
    public class ruleset
    {
        public string worklist { get; set; }
        public trigger trigger { get; set; }
        public List<action> actions { get; set; }
    }
}
