/*
 * String names of events: a generic event, an individual assignment, an inbound fax success with
 * or without attachment, an outbound fax failure or success, and an urgent event.
 */
namespace Trace.Common.EventActions
{
    public static class EventNames
    {
        public const string EVENT_GENERIC = "Generic";
        public const string EVENT_INDIVIDUAL_ASSIGNMENT = "IndividualAssignment";
        public const string EVENT_IN_FAX_SUCCESS = "InFaxSuccess";
        public const string EVENT_IN_FAX_SUCCESS_ATTACHMENT = "InFaxSuccessAttachment";
        public const string EVENT_OUT_FAX_FAIL = "OutFaxFail";
        public const string EVENT_OUT_FAX_SUCCESS = "OutFaxSuccess";
        public const string EVENT_URGENT = "Urgent";
    }
}
