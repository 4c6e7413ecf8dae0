namespace LandaRen.Core.Security
{
    /// <summary>
    /// Categories of recorded events.
    /// </summary>
    public enum EventCategory
    {
        IndexingTypeChange = 1
    }
}
