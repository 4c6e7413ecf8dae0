namespace LandaRen.Core.Audio.CallCopy
{
    /// <summary>
    /// The recorder device found active for a user, and the collector that records it.
    /// </summary>
    public class CallCopyConfiguration
    {
        public string UserId { get; set; }
        public string DeviceId { get; set; }
        public string DeviceType { get; set; }
        public string ServerPort { get; set; }
        public string CollectorId { get; set; }
        public string CollectorType { get; set; }
        public bool IsActive { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// A call recorder collector as listed in the CallCopyCollectors table.
    /// </summary>
    public class CallCopyCollector
    {
        public int CollectorID { get; set; }

        /// <summary>
        /// "CallCopy" or "Numonix".
        /// </summary>
        public string CollectorType { get; set; }

        public string IPAddress { get; set; }

        /// <summary>
        /// The collector's address inside the network, where its database is reached.
        /// </summary>
        public string NonNatdIp { get; set; }

        public int ApiServerPort { get; set; }

        /// <summary>
        /// Host and port of the collector's web API.
        /// </summary>
        public string ApiServerPortString => ApiServerPort > 0 ? $"{IPAddress}:{ApiServerPort}" : IPAddress;
    }
}
