/*
 * Finds which recording collector is currently capturing a user's phone and returns that
 * collector's address and the device details. The connection string kept from the constructor
 * supplies the collector list and the lookup in GetActiveNumonixDevicesForUser. For each collector
 * that passes the type filter, a per-collector connection string is built, the user's phone ids
 * are read from that collector's database, and each id is checked over HTTP against the
 * collector's web API. The GetActiveNumonixDevicesForUser match is checked last and overwrites any
 * earlier match. When nothing matches, the result stays inactive and carries a message for the
 * user.
 */
namespace LandaRen.Core.Audio.CallCopy {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Xml.Linq;
    using LandaRen.Core;
    using LandaRen.Core.Servers;
    using LandaRen.Core.Servers.DataAccess;
    using LandaRen.Core.Utilities;

    public class CallCopyInfo
    {
        /// <summary>
        /// Used for the collector list and for the per-user device rows read by
        /// GetActiveNumonixDevicesForUser.
        /// </summary>
        private string AldavoConnectionString { get; }

        public CallCopyInfo(string aldavoConnectionString)
        {
            this.AldavoConnectionString = aldavoConnectionString;
        }

        public CallCopyConfiguration GetActiveCallCopyConfigurationByUserId(string userId)
        {
            var collectors = this.GetCollectorsFromAldavo(this.AldavoConnectionString);

            // Starts inactive; only a device match below sets IsActive to true, and the final
            // check uses that flag to decide whether to add the user message.
            var returnValue = new CallCopyConfiguration
                                  {
                                      IsActive = false
                                  };

            // Only CallCopy collectors are probed here; Numonix collectors are resolved separately
            // below from the aldavo database.
            foreach (var collector in collectors.Where(c => c.CollectorType == "CallCopy").ToList())
            {
                // Collectors without a NonNatdIp are logged and skipped before any connection
                // string is built for them.
                if (string.IsNullOrEmpty(collector.NonNatdIp))
                {
                    Log.LogDetail(
                        ApplicationEnum.CoreLibrary,
                        "CallCopyInfo.GetActiveCallCopyConfigurationByUserId",
                        $"Collector {collector.CollectorID} did not have a NonNatIp. Enter a local IP address for collector {collector.CollectorID} in CallCopyCollectors table.",
                        null,
                        TraceEventType.Error);
                    continue;
                }

                var collectorConnectionString = CallCopyCollectorInfo.BuildConnectionString(collector);

                // A failure for one collector, whether from its database, the HTTP call or XML
                // parsing, is logged here, and the loop moves on to the next collector.
                try
                {
                    Log.LogDetail(
                        ApplicationEnum.CoreLibrary,
                        "CallCopyInfo.GetActiveCallCopyConfigurationByUserId",
                        $"Attempting to connect to SQL server for collector {collector.CollectorID}.",
                        null,
                        TraceEventType.Verbose);

                    var uniqueIdList = this.GetPhoneIdListByUserId(userId, collectorConnectionString);

                    foreach (var id in uniqueIdList)
                    {
                        Log.LogDetail(
                            ApplicationEnum.CoreLibrary,
                            "CallCopyInfo.GetActiveCallCopyConfigurationByUserId",
                            $"Looking at api {collector.ApiServerPortString} for phone id {id}.",
                            null,
                            TraceEventType.Verbose);

                        // Tries the id first as a device id and then as an alias; a miss returns
                        // the sentinel checked on the next line.
                        var device = GetActiveDeviceFromCollectorApi(id, collector.ApiServerPortString);

                        if (device.DeviceId == "device not found")
                        {
                            continue;
                        }

                        returnValue.UserId = userId;
                        returnValue.DeviceId = device.DeviceId;
                        // ServerPort takes the collector's IPAddress, while the API call above
                        // used ApiServerPortString.
                        returnValue.ServerPort = collector.IPAddress;
                        returnValue.CollectorId = collector.CollectorID.ToString();
                        returnValue.DeviceType = device.DeviceType;
                        returnValue.IsActive = true;
                        returnValue.CollectorType = collector.CollectorType;
                        // This exits only the phone-id loop; the remaining collectors are still
                        // probed, and a later match overwrites these fields.
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Log.LogException(
                        ApplicationEnum.CoreLibrary,
                        "CallCopyInfo.GetActiveCallCopyConfigurationByUserId",
                        "Error processing, see exception",
                        ex,
                        TraceEventType.Error);
                }
            }

            // Runs after the collector loop, so a device found here replaces any match set above.
            var numonixDevices = this.GetActiveNumonixDevicesForUser(userId, this.AldavoConnectionString);

            if (numonixDevices.Any())
            {
                // When several devices are active, only the first is used, and the warning records
                // the others.
                if (numonixDevices.Count > 1)
                {
                    Log.LogDetail(
                        ApplicationEnum.CoreLibrary,
                        "CallCopyInfo.GetActiveCallCopyConfigurationByUserId",
                        $"More than one active Numonix device found for user {userId}.",
                        null,
                        TraceEventType.Warning);
                }

                var device = numonixDevices.First();
                // Item2 is the device's collector id. Single throws if no collector, or more than
                // one, has that id with this type, and this method does not catch that exception.
                var collector = collectors.Single(c => c.CollectorID == device.Item2 && c.CollectorType == "Numonix");

                returnValue.DeviceId = device.Item1;
                // Cleared so that a device type left by an earlier match in the loop does not
                // carry over.
                returnValue.DeviceType = string.Empty;
                returnValue.UserId = userId;
                returnValue.ServerPort = collector.IPAddress;
                returnValue.CollectorId = collector.CollectorID.ToString();
                returnValue.IsActive = true;
                returnValue.CollectorType = collector.CollectorType;
            }

            if (!returnValue.IsActive)
            {
                returnValue.Message =
                    "Could not find a collector with your device Id active. Start a call and try again, or contact your Call Copy administrator.";
                Log.LogDetail(
                    ApplicationEnum.CoreLibrary,
                    "CallCopyInfo.GetActiveCallCopyConfigurationByUserId",
                    "No errors were encountered, but could not find a collector with your device Id active.",
                    null,
                    TraceEventType.Information);
            }

            return returnValue;
        }

        /// <summary>
        /// Each call builds a new CallCopyCollectorInfo; each returned tuple holds a device id and
        /// a collector id, which the caller reads as Item1 and Item2.
        /// </summary>
        private List<(string, int)> GetActiveNumonixDevicesForUser(string userId, string aldavoConnectionString)
        {
            var collectorInfo = new CallCopyCollectorInfo(aldavoConnectionString);
            return collectorInfo.GetActiveNumonixDevicesForUser(userId);
        }

        private class Device
        {
            internal string DeviceId { get; set; }
            internal string DeviceType { get; set; }
        }

        /// <summary>
        /// Queries the collector API with each lookup key in order, DEVICEID then DEVICEALIAS, and
        /// returns on the first non-empty element. The returned DeviceId is that element's text
        /// from the response, which may differ from the id passed in, and DeviceType is the key
        /// that matched.
        /// </summary>
        private static Device GetActiveDeviceFromCollectorApi(string deviceId, string callCopyServerPort)
        {
            var deviceTypes = new[] { "DEVICEID", "DEVICEALIAS" };

            foreach (var deviceType in deviceTypes)
            {
                var xElement = CheckApiForDevice(deviceId, callCopyServerPort, deviceType);
                if (xElement != null && !xElement.IsEmpty)
                {
                    Log.LogDetail(
                        ApplicationEnum.CoreLibrary,
                        "CallCopyInfo.GetActiveDeviceFromCollectorApi",
                        $"Device found in {deviceType} check. Returning Device with id '{deviceId}' and type '{deviceType}.'",
                        null,
                        TraceEventType.Information);

                    return new Device { DeviceId = xElement.Value, DeviceType = deviceType };
                }
            }

            Log.LogDetail(
                ApplicationEnum.CoreLibrary,
                "CallCopyInfo.GetActiveDeviceFromCollectorApi",
                "Device was not found in device type checks. Returning Device with id 'device not found' and type 'empty'.",
                null,
                TraceEventType.Information);

            // The caller compares against this sentinel to move on to the next phone id.
            return new Device { DeviceId = "device not found", DeviceType = "empty" };
        }

        /// <summary>
        /// Sends one GET asking webAPI.aspx for DEVICERECORDINGSTATUS and returns the first XML
        /// element named after deviceType, or null if the response has none. A response that is not
        /// XML makes XDocument.Parse throw, and the exception reaches the catch in
        /// GetActiveCallCopyConfigurationByUserId.
        /// </summary>
        private static XElement CheckApiForDevice(string deviceId, string callCopyServerPort, string deviceType)
        {
            using (var client = new HttpClient())
            {
                var requestId = DateTime.Now.Ticks.ToString();
                // Keeps five digits of the tick count and skips the last one: ticks ending in
                // 1234567 give the request id 23456.
                requestId = requestId.Substring(requestId.Length - 6, 5);

                // The device id is URL-encoded; the host-and-port string is inserted as given.
                var url = "http://" + callCopyServerPort + "/webAPI.aspx?type=DEVICERECORDINGSTATUS&requestid=" + requestId + "&" + deviceType + "=" + WebUtility.UrlEncode(deviceId);

                Log.LogDetail(
                    ApplicationEnum.CoreLibrary,
                    "CallCopyInfo.CheckApiForDevice",
                    "Trying " + deviceType + " check for Device Id: " + deviceId,
                    null,
                    TraceEventType.Verbose);

                // Blocks the calling thread until the response arrives, and again until its body
                // has been read.
                var result = client.GetAsync(url).Result;
                var response = result.Content.ReadAsStringAsync().Result;

                Log.LogDetail(
                    ApplicationEnum.CoreLibrary,
                    "CallCopyInfo.CheckApiForDevice",
                    "Result string: '" + response + "'",
                    null,
                    TraceEventType.Verbose);

                return XDocument.Parse(response).Descendants(deviceType).Select(c => c).FirstOrDefault();
            }
        }

        /// <summary>
        /// Reads the user's phone ids from the collector's own database through the per-collector
        /// connection string.
        /// </summary>
        private IEnumerable<string> GetPhoneIdListByUserId(string userId, string callCopyConnectionString)
        {
            var dataAccess
                = new LandaRen.Core.CallCopy.DataAccess.CallCopyDataAccess(callCopyConnectionString);

            return dataAccess.GetDeviceIdListByUserId(userId);
        }

        private IEnumerable<CallCopyCollector> GetCollectorsFromAldavo(string aldavoConnectionString)
        {
            var collectorInfo = new CallCopyCollectorInfo(aldavoConnectionString);
            return collectorInfo.GetCollectors();
        }
    }
}
