using System;
using System.ComponentModel.DataAnnotations.Schema;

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
        public Guid TemplateVersionId { get; set; }
        /// <summary>The hashed id of the user who saved or submitted the instance; null when it was submitted anonymously.</summary>
        public string SubmituserUsername { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? UpdatedOn { get; set; }
        public DateTime? SubmittedOn { get; set; }
        /// <summary>The reference of the application that saved or submitted the instance; null for the viewer's.</summary>
        public string ExternalRefId { get; set; }
    }

    public class InstanceTask
    {
        public Guid Id { get; set; }
        public Guid RootInstanceId { get; set; }
        public Guid? AdminUserId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? UpdatedOn { get; set; }
        /// <summary>The hashed id of the end user the task is given to; null for a task of an admin user.</summary>
        public string UserIdHashed { get; set; }
    }

    public class Case
    {
        public Guid Id { get; set; }
        public Guid InstanceId { get; set; }
        public Guid? FlowStatusId { get; set; }
        /// <summary>When the case entered its flow status.</summary>
        public DateTime? FlowStatusChangedOn { get; set; }
        /// <summary>The admin user the case is assigned to, if any.</summary>
        public Guid? AssignedAdminUserId { get; set; }
        public DateTime CreatedOn { get; set; }
        public string Title { get; set; }
        /// <summary>Where messages to the applicant are mailed; none when null.</summary>
        public string Email { get; set; }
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
        /// <summary>Minutes a case may stay in this status before it moves on to TimeoutFlowStatusId; no timeout when null.</summary>
        public int? TimeoutMinutes { get; set; }
        public Guid? TimeoutFlowStatusId { get; set; }
        public string Name { get; set; }
        /// <summary>A case in this status cannot be changed.</summary>
        public bool IsLocked { get; set; }
        /// <summary>A case in this status is closed: it is listed among the archived cases.</summary>
        public bool IsArchived { get; set; }
    }

    public class DifiSignJob
    {
        public Guid Id { get; set; }
        public Guid InstanceId { get; set; }
        public string RefId { get; set; }
        public string EncryptionKey { get; set; }
        /// <summary>Texts for the XAdES files of the job, sent with the job and written beside its attachments.</summary>
        [NotMapped]
        public string[] XadesInfo { get; set; }
        /// <summary>The id of the signature job at DIFI and its last status there.</summary>
        public long? SignatureJobId { get; set; }
        public string Status { get; set; }
    }

    /// <summary>The user a submitted instance belongs to.</summary>
    public class SubmitUser
    {
        public string Username { get; set; }
    }
}
