/*
 * Describes the read-only settings a fax service reads. These cover the fax interfaces for
 * primary, failover and auxiliary inbound traffic, the temporary directories and template paths,
 * and the retry limits. They also cover the polling frequency and worker count for each background
 * job, and the server, heartbeat monitor and database queue provider in use.
 */
using Trace.Common.Queues.Providers;
using Trace.Common.Transactions.Faxes;
using LandaRen.Core.Servers;
using LandaRen.Core.Services;

namespace Trace.Common.Configuration
{
    public interface IFaxConfiguration
    {
        FaxInterfaceTypes PrimaryInterface { get; }
        FaxInterfaceTypes FailoverInterface { get; }
        FaxInterfaceTypes AuxillaryInboundInterface { get; }
        string TempDownloadDirectory { get; }
        string TempWorkingDirectory { get; }
        int PollingFrequency { get; }
        string DefaultInboundFaxTeam { get; }
        bool IsServiceActive { get; }
        string FailoverCodes { get; }
        string ConfirmationSheetTemplatePath { get; }
        bool IsDialZoneProcessingEnabled { get; }
        bool RemoveProcessedFaxesFromServer { get; }

        string CoversheetTemplatePath { get; }
        string CoversheetLogoDirectory { get; }

        /// <summary>
        /// The failover age restriction is split into a flag and a day count.
        /// </summary>
        bool IsFailoverAgeRestricted { get; }
        int FailoverAgeRestrictionInDays { get; }
        string OutboundOriginatingNumber { get; }
        int MaximumSendAttempts { get; }
        /// <summary>
        /// Unlike most members, the secondary retry limit and its interval have setters, so an
        /// implementation can let them be changed after loading.
        /// </summary>
        int MaximumSendAttemptsSecondary { get; set; }
        int RetryIntervalInMinutes { get; }
        int RetryIntervalInMinutesSecondary { get; set; }

        /// <summary>
        /// Poll frequencies and worker counts pair up by job: fax forward, outbound status, fax
        /// send and fax failover. Account DNIS sync has a frequency only.
        /// </summary>
        int FaxForwardPollFrequency { get; }
        int OutboundStatusPollFrequency { get; }
        int FaxSendPollFrequency { get; }
        int FaxFailoverPollFrequency { get; }
        int AccountDnisSyncFrequency { get; }
        int FaxForwardWorkerCount { get; }
        int OutboundStatusWorkerCount { get; }
        int FaxSendWorkerCount { get; }
        int FaxFailoverWorkerCount { get; }
        int AbortDocumentIndexingAfterSeconds { get; }
        int MaximumFaxPageLimit { get; }

        Server CurrentServer { get; }
        ServiceMonitor ServiceHeartbeat { get; }

        string UserDocumentAttachmentPath { get; }
        TraceDatabaseQueueProvider DatabaseQueueProvider { get; } 

    }
}
