/*
 * Defines a named series of generic x/y chart points, along with typed dated counts for fax in,
 * out and total and for per-user voice tracking numbers.
 */
using System;
using System.Collections.Generic;

namespace Trace.Clients.Tracker.Dashboard
{
    /// <summary>
    /// Data for the NVD3 line chart model
    /// Example: http://nvd3.org/examples/line.html
    /// </summary>
    public class LineChartModel
    {
        public string key { get; set; }
        public List<ChartDataPoint> values { get; set; }
    }

    public class ChartDataPoint
    {
        /// <summary>
        /// Both axes are typed object, so dates, numbers or labels can be stored as they are.
        /// </summary>
        public object x { get; set; }
        public object y { get; set; }
    }

    public class FaxInOutDataPoint
    {
        public int FaxIn { get; set; }
        public int FaxOut { get; set; }
        public int FaxTotal { get; set; }
        public DateTime Date { get; set; }
    }

    public class VoiceDataPoint
    {
        public int TrackingNumberCount { get; set; }
        public DateTime Date { get; set; }
        public string UserName { get; set; }
    }
}
