/*
 * The root of the rule JSON, which is a list of applications.
 */
using System.Collections.Generic;

namespace Trace.Common.Patients.Rules
{
    public class rules
    {
        public List<application> applications { get; set; }
    }
}
