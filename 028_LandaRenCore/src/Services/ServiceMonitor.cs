using System;
using LandaRen.Core.Services.DataAccess;

namespace LandaRen.Core.Services
{
    /// <summary>
    /// Keeps a service's heartbeat row current, so the monitoring side can tell a running service
    /// from a stopped one. The host makes one per service and hands it to the configuration.
    /// </summary>
    public class ServiceMonitor
    {
        private readonly object sync = new object();
        private DateTime lastBeat = DateTime.MinValue;

        public ServiceMonitor(int serviceId, string connectionString)
            : this(serviceId, connectionString, TimeSpan.FromMinutes(1))
        {
        }

        public ServiceMonitor(int serviceId, string connectionString, TimeSpan interval)
        {
            ServiceId = serviceId;
            ConnectionString = connectionString;
            Interval = interval;
            MachineName = Environment.MachineName;
        }

        public int ServiceId { get; }

        public string MachineName { get; }

        /// <summary>
        /// The least time between two heartbeats that are not forced.
        /// </summary>
        public TimeSpan Interval { get; }

        private string ConnectionString { get; }

        /// <summary>
        /// Writes the heartbeat when forced or when the interval has passed since the last one, so
        /// busy loops may call it on every pass. Returns whether a heartbeat was written.
        /// </summary>
        public bool UpdateHeartbeat(bool force)
        {
            lock (sync)
            {
                var now = DateTime.UtcNow;
                if (!force && now - lastBeat < Interval)
                {
                    return false;
                }

                ServicesDataAccess.UpdateHeartbeat(ServiceId, MachineName, ConnectionString);
                lastBeat = now;
                return true;
            }
        }
    }
}
