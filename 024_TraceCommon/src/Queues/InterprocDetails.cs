/*
 * Holds one interproc command record: its CmdTrackNo, source and destination process names, a
 * command with up to four parameters, and status, result and timestamps, all kept as strings.
 * Close hands a job id straight to InterprocDataAccess.CloseInterprocJob.
 */
using Trace.Common.Queues.DataAccess;

namespace Trace.Common.Queues
{
    public class InterprocDetails
    {
        public int CmdTrackNo {get;set;}
        public string SourceProc { get; set; }
        public string DestProc { get; set; }
        public string Cmd { get; set; }
        public string Parm1 { get; set; }
        public string Parm2 { get; set; }
        public string Parm3 { get; set; }
        public string Parm4 { get; set; }
        public string Received { get; set; }
        public string Closed { get; set; }
        public string Status { get; set; }
        public string Result { get; set; }
        public string StartTime { get; set; }
        public string StartDate { get; set; }
        public string UpdateTime { get; set; }
        public string UpdateDate { get; set; }

        /// <summary>
        /// By default the job is marked closed with an empty result.
        /// </summary>
        public static void Close(int interprocid, bool success, string connectionString, string result = "", bool isClosed = true)
        {
            InterprocDataAccess.CloseInterprocJob(interprocid, success, connectionString, result, isClosed);
        }
    }
}
