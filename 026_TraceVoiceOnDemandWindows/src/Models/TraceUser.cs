using LandaRen.Core.Flags.DataAccess;
using LandaRen.Core.Servers;
using LandaRen.TraceVoice.Lib;

namespace Trace.VoiceOnDemand.Windows.Models
{
    /// <summary>
    /// Defines the Trace application user and their access rights for a given
    /// session.
    /// </summary>
    public class TraceUser
    {
        /// <summary>
        /// Session state: server, user, flags and the search setting. These are plain settable
        /// properties; nothing here loads or checks them.
        /// </summary>
        public Server CurrentServer { get; set; }
        public User CurrentUser { get; set; }
        /// <summary>
        /// Retrieves a collection of flags that are assigned to the current user, and
        /// the teams to which the user belongs.
        /// </summary>
        public FlagDataSet.ApplicationFlagsDataTable UserAndTeamFlags { get; set; }
        public bool PatientSearchEnforceMinimumFields { get; set; }
    }
}
