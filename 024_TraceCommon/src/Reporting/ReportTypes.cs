/*
 * Report kinds with fixed numbers 0 to 2: query, search and audio search.
 */
namespace Trace.Common.Reporting
{
    public enum ReportTypes
    {
        Query = 0,
        Search = 1,
        AudioSearch = 2
    }
}
