using System;

namespace eDocument.Model
{
    /// <summary>Defaults of a customer's delete profile, in minutes.</summary>
    public static class Constants
    {
        public const int DefaultDeleteSubmittedInstancesAfterMinutes = 30 * 24 * 60;
        public const int DefaultDeleteSavedInstancesAfterMinutes = 30 * 24 * 60;
    }

    /// <summary>
    /// The processing of a submitted instance that was aborted: the model as it was submitted (JSON with customerId,
    /// instanceId and submitToken, as a payment model), kept until a restart succeeds.
    /// </summary>
    public class AbortedProcess
    {
        public Guid Id { get; set; }
        public Guid InstanceId { get; set; }
        public string Model { get; set; }
        public DateTime AbortedOn { get; set; }
        public string Message { get; set; }
        public int RestartCount { get; set; }
    }

    /// <summary>A processing of a submitted instance that has run.</summary>
    public class ExecutedProcessListItem
    {
        public Guid Id { get; set; }
        public Guid InstanceId { get; set; }
        public string Name { get; set; }
        public DateTime ExecutedOn { get; set; }
    }

    /// <summary>A postal code of the postal code register.</summary>
    public class ZipCode
    {
        [System.ComponentModel.DataAnnotations.Key]
        public string Code { get; set; }
        public string Place { get; set; }
        public string MunicipalityNumber { get; set; }
        public string MunicipalityName { get; set; }
        public string Category { get; set; }
    }
}
