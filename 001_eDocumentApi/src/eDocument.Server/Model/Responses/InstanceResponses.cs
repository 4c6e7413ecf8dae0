namespace eDocument.Server.Model.Responses
{
    public class SaveEDocumentInstanceResponse : ResponseBase
    {
        /// <summary>True when the instance had no record before.</summary>
        public bool CreatedNewInstance { get; set; }
    }

    public class DeleteInstanceResponse : ResponseBase
    {
    }

    public class GetInstanceFriendlyPdfResponse : ResponseBase
    {
        public byte[] FriendlyPdfBinary { get; set; }
        public string ReferenceNumber { get; set; }
    }

    public class GetSubmitUserDataResponse : ResponseBase
    {
        /// <summary>What is stored of the user, as JSON text.</summary>
        public string Json { get; set; }
    }
}
