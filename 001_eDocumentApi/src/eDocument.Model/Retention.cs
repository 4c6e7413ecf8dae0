namespace eDocument.Model
{
    /// <summary>Defaults of a customer's delete profile, in minutes.</summary>
    public static class Constants
    {
        public const int DefaultDeleteSubmittedInstancesAfterMinutes = 30 * 24 * 60;
        public const int DefaultDeleteSavedInstancesAfterMinutes = 30 * 24 * 60;
    }

    /// <summary>A workflow process of an instance that was aborted.</summary>
    public class AbortedProcess
    {
    }

    /// <summary>A workflow process of an instance that has run.</summary>
    public class ExecutedProcessListItem
    {
    }
}
