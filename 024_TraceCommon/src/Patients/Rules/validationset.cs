/*
 * One validation: a trigger, the fields to check and how to judge them, and the message to report,
 * which falls back to a generic incomplete-information text if the JSON omits errorMessage.
 */
using System.Collections.Generic;

namespace Trace.Common.Patients.Rules
{
    public class validationset
    {
        public string worklist { get; set; }
        public trigger trigger { get; set; }
        public bool allMustValidate { get; set; }
        public bool noValuesAllowed { get; set; }
        public List<string> fieldNamesToValidate { get; set; }
        public string errorMessage { get; set; } = "This patient's information is incomplete";
    }
}
