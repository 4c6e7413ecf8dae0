namespace eDocument.Controls
{
    /// <summary>A field of a form together with its place and value in one model.</summary>
    public interface IField
    {
        Field Control { get; }
        FieldIdentificator FieldIdentificator { get; }
        string Value { get; }
    }

    /// <summary>
    /// Where a field stands in a model: Id is its key there ("name", or "{container id}/name" inside an item of a
    /// repeating container), ContainerId the item it lies in (null at the top).
    /// </summary>
    public class FieldIdentificator
    {
        public FieldIdentificator(string name, string containerId)
        {
            Name = name;
            ContainerId = string.IsNullOrEmpty(containerId) ? null : containerId;
            Id = FieldSearcher.GetKey(ContainerId, name);
        }

        public string Id { get; }
        public string Name { get; }
        public string ContainerId { get; }
    }
}
