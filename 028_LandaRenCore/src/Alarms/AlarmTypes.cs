/*
 * Two alarm kinds, numbered implicitly: Library is 0, SQL is 1.
 */
namespace LandaRen.Core.Alarms
{
    public enum AlarmTypes
    {
        Library,
        SQL
    }
}
