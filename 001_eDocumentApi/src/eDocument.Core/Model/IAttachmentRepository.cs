using System;

namespace eDocument.Core.Model
{
    /// <summary>Where the files of an instance's fields (attachments, map images) are kept.</summary>
    public interface IAttachmentRepository
    {
        byte[] GetBinary(Guid instanceId, string fieldId);
    }
}
