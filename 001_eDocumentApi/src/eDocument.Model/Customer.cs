using System;

namespace eDocument.Model
{
    public class Customer
    {
        public Guid Id { get; set; }
        public string Username { get; set; }
        public string OrgNo { get; set; }
        /// <summary>Module names separated by '|'.</summary>
        public string AdditionalModules { get; set; }
        public string AvailableCultures { get; set; }
        public Guid? DestinationSystemId { get; set; }
        public bool IsLicenseActive { get; set; }
        public string LicenseKey { get; set; }
        public bool IsSystemSourceCustomer { get; set; }
        public string JsonProperties { get; set; }
    }

    public class Category
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
    }

    /// <summary>How long after submitting or saving a customer's instances are deleted, in minutes.</summary>
    public class DeleteProfile
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public int? LoggedIn_DeleteSubmitted { get; set; }
        public int? LoggedIn_DeleteSaved { get; set; }
        public int? Anonymous_DeleteSubmitted { get; set; }
    }

    public class Subscription
    {
        public Guid Id { get; set; }
        public Guid TemplateId { get; set; }
        public Guid? CategoryId { get; set; }
        public Guid CreatedByCustomerId { get; set; }
        public Guid SubscribedByCustomerId { get; set; }
        public DateTime CreatedOn { get; set; }
        public Guid? DestinationSystemId { get; set; }
        public Guid? FormBoxId { get; set; }
        public Guid? MailReceiptId { get; set; }
        public bool PublisherIsActive { get; set; }
        public bool? SubscriberIsActive { get; set; }
        public int SecurityLevel { get; set; }
        /// <summary>The workflow process of the template; null when the template is no workflow form.</summary>
        public Guid? FlowProcessId { get; set; }
    }

    public class FormBox
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public Guid? VapourClientId { get; set; }
    }

    public class MailReceipt
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public bool IsDefault { get; set; }
    }

    public class Viewer
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public string Name { get; set; }
        /// <summary>The address of the viewer, where the designer's previews are shown.</summary>
        public string Url { get; set; }
    }

    public class VapourClient
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public string Name { get; set; }
        public string Token { get; set; }
        public string ConnectionId { get; set; }
    }

    public class PdfTemplate
    {
        public Guid Id { get; set; }
        public Guid CustomerId { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
    }
}
