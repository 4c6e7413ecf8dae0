using System;

namespace eDocument.Model
{
    public class Instance
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public string RefId { get; set; }
        public bool IsSubmitted { get; set; }
        public Guid? AutosaveId { get; set; }
        public bool IsCreatedByAutosave { get; set; }
        public bool IsCoreModelDeleted { get; set; }
        public DateTime? CoreModelDeletedOn { get; set; }
        public int? NotDeletedReasonCode { get; set; }
        public string NotDeletedReasonInfo { get; set; }
    }

    public class InstanceTask
    {
        public Guid Id { get; set; }
        public Guid RootInstanceId { get; set; }
        public Guid? AdminUserId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? UpdatedOn { get; set; }
    }

    public class Case
    {
        public Guid Id { get; set; }
        public Guid InstanceId { get; set; }
        public Guid? FlowStatusId { get; set; }
    }

    public class CaseMessage
    {
        public Guid Id { get; set; }
        public Guid CaseId { get; set; }
        public Guid? AdminUserId { get; set; }
        public bool IsFromCaseAdmin { get; set; }
        public string Message { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    public class FlowStatus
    {
        public Guid Id { get; set; }
        public Guid ParentEndpointId { get; set; }
    }

    public class DifiSignJob
    {
        public Guid Id { get; set; }
        public Guid InstanceId { get; set; }
        public string RefId { get; set; }
        public string EncryptionKey { get; set; }
        public string XadesInfo { get; set; }
    }

    /// <summary>The user a submitted instance belongs to.</summary>
    public class SubmitUser
    {
        public string Username { get; set; }
    }
}
