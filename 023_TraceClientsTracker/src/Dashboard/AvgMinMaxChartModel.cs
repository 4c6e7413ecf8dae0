/*
 * Holds one named chart series whose points each carry an average, a minimum and a maximum value,
 * labelled with a month and a year.
 */
using System.Collections.Generic;


namespace Trace.Clients.Tracker.Dashboard
{
    /// <summary>
    /// Data for the NVD3 line chart model
    /// Example: http://nvd3.org/examples/line.html
    /// </summary>
    public class AvgMinMaxChartModel
    {
        public string key { get; set; }
        public List<AvgMinMaxDataPoint> values { get; set; }
    }

    public class AvgMinMaxDataPoint
    {
        /// <summary>
        /// All five values are typed object, so numbers or text can be stored without conversion.
        /// </summary>
        public object Average { get; set; }
        public object Minimum { get; set; }
        public object Maximum { get; set; }
        public object Month { get; set; }
        public object Year { get; set; }

    }
}
