namespace LandaRen.TraceVoice.Lib.ServiceObjects
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Serializable so BinaryFormatter can write it, since that formatter rejects types without
    /// this attribute.
    /// </summary>
    [Serializable]
    public class CustomField
    {
        public int FieldID { get; set; }

        public string FieldName { get; set; }

        public string FieldType { get; set; }

        public string DefaultValue { get; set; }

        public string SavedValue { get; set; }

        public bool Required { get; set; }

        public List<string> ComboItems { get; set; }
    }
}
