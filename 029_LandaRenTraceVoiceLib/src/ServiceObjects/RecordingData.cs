#region Usings

using System;
using System.Collections;
using LandaRen.TraceVoice.Lib.ServiceObjects;

#endregion

namespace LandaRen.TraceVoice.Lib.ServiceObjects
{
    /// <summary>
    /// The class that holds the recording data that is recorded from the trace voice application
    /// </summary>
    [Serializable()]
    public class RecordingData
    {
        #region Recording Properties

        public bool Succeeded { get; set; }

        public bool SavedToServer { get; set; }


        public string TransactionType { get; set; }

        public string SubTransactionType { get; set; }

        /// <summary>
        /// Error Code returned from the server [that can be translated to help strings]
        /// </summary>
        public string ErrorCode { get; set; }

        public string UserID { get; set; }

        public string UserHomeTeam { get; set; }

        public int ServerID { get; set; }

        /// <summary>
        /// Held as text, not a TimeSpan, so its format comes from whoever sets it.
        /// </summary>
        public string Duration { get; set; }

        public string DurationWithPauses { get; set; }

        public string TrackNo { get; set; }

        public string HL7VisitID { get; set; }

        public string VisitID { get; set; }

        public ArrayList NotificationItems { get; set; }

        public string NotificationMessage { get; set; }

        public string Comment { get; set; }

        public string ClientVersion { get; set; }

        public DateTime CreatedDate { get; set; }

        public StandardFields StandardFieldsList { get; set; }

        public CustomFields CustomFieldsList { get; set; }

        #endregion

        /// <summary>
        /// Creates both field lists so callers can add to them without a null check.
        /// </summary>
        public RecordingData()
        {
            StandardFieldsList = new StandardFields();
            CustomFieldsList = new CustomFields();
            // Starts empty rather than null, so a check for an empty code also holds when the
            // server sent none.
            ErrorCode = "";
        }
    }
}
