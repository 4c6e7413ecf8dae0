namespace Trace.Integration.Lib.Api.CustomFields
{
    /// <summary>
    /// Table a relational select field takes its items from.
    /// </summary>
    public enum CustomRelationalSelectType
    {
        Physicians = 1
    }
}
