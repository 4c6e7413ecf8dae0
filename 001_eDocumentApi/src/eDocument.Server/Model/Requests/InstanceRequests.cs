using System;
using eDocument.Core.Model;
using eDocument.Model;

namespace eDocument.Server.Model.Requests
{
    /// <summary>Stores the model of an instance of the customer (a new instance when there is none with its id yet).</summary>
    public class SaveEDocumentInstanceRequest : RequestBase
    {
        public CoreModel Model { get; set; }

        /// <summary>The reference an application gave the instance; kept when null.</summary>
        public string ExternalRefId { get; set; }
    }

    /// <summary>Stores the model of an instance as submitted.</summary>
    public class SubmitEDocumentInstanceRequest : SaveEDocumentInstanceRequest
    {
    }

    public class DeleteInstanceRequest : RequestBase
    {
        public Guid eDocumentInstanceID { get; set; }

        /// <summary>Also delete the stored model and the attachments, else only the record.</summary>
        public bool DeleteCoreModel { get; set; }

        /// <summary>Delete without checking that the instance is the user's and not submitted.</summary>
        public bool SkipAuthorization { get; set; }

        public SubmitUser SubmitUser { get; set; }
    }

    public class GetInstanceFriendlyPdfRequest : RequestBase
    {
        public string ReferenceNumber { get; set; }

        /// <summary>Also give the PDF of an instance that is saved and not submitted.</summary>
        public bool EnableForSaved { get; set; }

        /// <summary>The user the instance must belong to; null for an application, which may have any of the customer's.</summary>
        public SubmitUser SubmitUser { get; set; }

        public string Culture { get; set; }
    }
}

namespace eDocument.Server
{
    public class GetSubmitUserDataRequest : Model.Requests.RequestBase
    {
        public SubmitUser SubmitUser { get; set; }
    }
}
