/*
 * Names, by ID text, the field whose non-blank value fires a rule, optionally only for exact
 * keyword values.
 */
using System.Collections.Generic;

namespace Trace.Common.Patients.Rules
{
    public class trigger
    {
        public string id { get; set; }
        public string type { get; set; }
        public List<string> keywords { get; set; }
    }
}
