namespace LandaRen.TraceVoice.Lib.ServiceObjects
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Standard Fields Container
    /// </summary>
    [Serializable]
    public class StandardFields
    {
        /// <summary>
        /// Reading has a side effect. When support is null or false, the stored value is reset to
        /// true, so an earlier false is lost.
        /// </summary>
        public bool IsStandardFieldDisplayMode
        {
            get
            {
                // Always true when the display mode isn't known to be supported.
                if (!this.IsDisplayModeSupported.GetValueOrDefault())
                {
                    this.isStandardFieldDisplayMode = true;
                }

                return this.isStandardFieldDisplayMode;
            }

            set => this.isStandardFieldDisplayMode = value;
        }

        /// <summary>
        /// Null counts as unsupported and forces standard display mode.
        /// </summary>
        public bool? IsDisplayModeSupported { get; set; }

        public bool Succeeded { get; set; }

        public bool MissingRequiredFields { get; set; }

        public string ErrorCode { get; set; }

        public List<StandardField> Fields { get; set; }
        
        private bool isStandardFieldDisplayMode = true;

        public StandardFields()
        {
            this.Fields = new List<StandardField>();
            this.ErrorCode = string.Empty;
        }
    }
}
