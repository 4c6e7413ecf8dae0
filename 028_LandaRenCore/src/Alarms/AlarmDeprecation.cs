/*
 * Records when an alarm was deprecated and whether that deprecation has been processed; the two
 * static calls read one record by alarm Guid and mark it processed, both through AlarmsDataAccess.
 */
namespace LandaRen.Core.Alarms
{
    using System;
    using LandaRen.Core.Alarms.DataAccess;

    public class AlarmDeprecation
    {
        public Guid AlarmGuid { get; set; }
        public DateTime DateDeprecated { get; set; }
        public bool IsProcessed { get; set; }
        public DateTime DateProcessed { get; set; }

        public static AlarmDeprecation GetAlarmDeprecation(Guid alarmGuid, string connectionString)
        {
            return AlarmsDataAccess.GetAlarmDeprecation(alarmGuid, connectionString);
        }

        public static void MarkAsProcessed(Guid alarmGuid, string connectionString)
        {
            AlarmsDataAccess.MarkAlarmDeprecationAsProcessed(alarmGuid, connectionString);
        }
    }
}
