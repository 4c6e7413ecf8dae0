/*
 * Event service settings: email subject and body templates for each event kind, sender details, a
 * polling interval and a rule-engine switch.
 */
using LandaRen.Core.Services;


namespace LandaRen.Core.Configuration.Interfaces
{
	public interface IEventsConfiguration
	{
		string EventEmailIndividualAssignmentBody { get; }
		string EventEmailIndividualAssignmentSubject { get; }
		string EventEmailInFaxSuccessAttachmentSubject { get; }
		string EventEmailInFaxSuccessBody { get; }
		string EventEmailInFaxSuccessSubject { get; }
		string EventEmailOutFaxFailBody { get; }
		string EventEmailOutFaxFailSubject { get; }
		string EventEmailOutFaxSuccessBody { get; }
		string EventEmailOutFaxSuccessSubject { get; }
		string EventEmailUrgentBody { get; }
		string EventEmailUrgentSubject { get; }
		bool IsRuleEngineEnabled { get; }
		bool IsServiceActive { get; }
		/// <summary>
		/// OverrideSender and OverrideSenderAddress have setters, so the sender can be changed at
		/// runtime; the interface does not tie them to SendingEmailAddress.
		/// </summary>
		bool OverrideSender { get; set; }
		string OverrideSenderAddress { get; set; }
		int PollingIntervalSeconds { get; }
		string SendingEmailAddress { get; }
		ServiceMonitor ServiceHeartbeat { get; set; }
		string TrackerUrlHost { get; }
	}
}
