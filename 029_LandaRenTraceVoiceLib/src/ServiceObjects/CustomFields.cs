namespace LandaRen.TraceVoice.Lib.ServiceObjects
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Custom Fields Container
    /// </summary>
    [Serializable]
    public class CustomFields
    {
        public bool Succeeded { get; set; }

        public bool MissingRequiredFields { get; set; }

        public string ErrorCode { get; set; }

        public List<CustomField> Fields { get; set; }

        /// <summary>
        /// Fields and ErrorCode start non-null, so callers can add fields or compare the code
        /// without null checks.
        /// </summary>
        public CustomFields()
        {
            this.Fields = new List<CustomField>();
            this.ErrorCode = string.Empty;
        }
    }
}
