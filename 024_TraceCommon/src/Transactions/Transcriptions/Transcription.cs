/*
 * Holds the details of one transcription request: tracking number, server and user ids, phone
 * number, request type, amount and notes.
 */
using System;

namespace Trace.Common.Transactions.Transcriptions
{
    public class Transcription
    {
        public int TrackingNumber { get; set; }
        public int ServerID { get; set; }
        public String UserID { get; set; }
        public String PhoneNumber { get; set; }
        public String RequestType { get; set; }
        public int Amount { get; set; }
        public String Notes { get; set; }
    }
}
