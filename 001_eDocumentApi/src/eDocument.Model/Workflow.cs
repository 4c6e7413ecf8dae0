using System;

namespace eDocument.Model
{
    /// <summary>What an admin user may do with the cases at a flow endpoint.</summary>
    [Flags]
    public enum CasePermissions
    {
        None = 0,
        Read = 1,
        Write = 2
    }

    /// <summary>The workflow of a template (<see cref="Subscription.FlowProcessId"/>): its endpoints, statuses and rules.</summary>
    public class FlowProcess
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public string Name { get; set; }
        /// <summary>The status a new case starts in.</summary>
        public Guid? StartFlowStatusId { get; set; }
    }

    /// <summary>
    /// A step of a workflow and who handles it: admin users (<see cref="AdminUserOnFlowEndpoint"/>), the end user named
    /// by a field of the form (RoleFieldId), or with Type "everyone" any signed-in user. Its name is the property layer
    /// the form is shown with there.
    /// </summary>
    public class FlowEndpoint
    {
        public const string TypeEveryone = "everyone";

        public Guid Id { get; set; }
        public Guid FlowProcessId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string RoleFieldId { get; set; }
    }

    /// <summary>A transition a case handler may make: from a status to another.</summary>
    public class FlowRule
    {
        public Guid Id { get; set; }
        public Guid FlowStatusId { get; set; }
        public Guid ToFlowStatusId { get; set; }
        public string Name { get; set; }
        public bool RequiresMessage { get; set; }
    }

    public class CaseNote
    {
        public Guid Id { get; set; }
        public Guid CaseId { get; set; }
        public Guid AdminUserId { get; set; }
        public string Text { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? UpdatedOn { get; set; }
    }

    /// <summary>The history of a case: what was done (Type), by whom, with the status it left and entered.</summary>
    public class CaseChange
    {
        public Guid Id { get; set; }
        public Guid CaseId { get; set; }
        public Guid? AdminUserId { get; set; }
        public string Type { get; set; }
        public string Text { get; set; }
        public Guid? FromFlowStatusId { get; set; }
        public Guid? ToFlowStatusId { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    /// <summary>The columns of a customer's case list, for one form (FormId) or for all (null), as JSON.</summary>
    public class CaseColumns
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public string FormId { get; set; }
        public string Columns { get; set; }
    }

    /// <summary>
    /// A submitted instance waiting in a form box for its Vapour agent. BundleToken names the bundle it was handed
    /// out in; Status is one of the constants.
    /// </summary>
    public class PendingProcess
    {
        public const string StatusPending = "pending";
        public const string StatusConfirmed = "confirmed";
        public const string StatusRejected = "rejected";

        public Guid Id { get; set; }
        public Guid InstanceId { get; set; }
        public Guid FormBoxId { get; set; }
        public string BundleToken { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
        public int RejectCount { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? HandledOn { get; set; }
    }

    /// <summary>What the agent of a form box does with each delivery: Type "xml" (through the XSL XslId), "json", "pdf" or "attachments".</summary>
    public class VapourAction
    {
        public Guid Id { get; set; }
        public Guid FormBoxId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public Guid? XslId { get; set; }
        public int Sequence { get; set; }
    }

    public class XslFile
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
    }
}
