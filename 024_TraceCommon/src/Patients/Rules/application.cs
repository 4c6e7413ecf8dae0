/*
 * Names one application and holds its requirement rule sets and its validation sets.
 */
using System.Collections.Generic;

namespace Trace.Common.Patients.Rules
{
    public class application
    {
        public string name { get; set; }
        public List<ruleset> rules { get; set; }
        public List<validationset> validations { get; set; }
    }
}
