/*
 * Represents one named value attached to an alarm through AlarmGuid. GetAlarmParameters reads the
 * alarm's parameter rows from AlarmsDataAccess into objects and skips null rows.
 * SaveAlarmParameters writes a list back one parameter at a time.
 */
namespace LandaRen.Core.Alarms
{
    using System;
    using System.Collections.Generic;
    using LandaRen.Core.Alarms.DataAccess;

    public class AlarmParameter
    {
        /// <summary>
        /// The object initializer in LoadParameterFromRow relies on this constructor.
        /// </summary>
        public AlarmParameter()
        {
            
        }

        public AlarmParameter(Guid parameterID, Guid alarmGuid, string parameterName, string parameterValue)
        {
            this.ParameterID = parameterID;
            this.AlarmGuid = alarmGuid;
            this.ParameterName = parameterName;
            this.ParameterValue = parameterValue;
        }

        public Guid ParameterID { get; set; }
        public Guid AlarmGuid { get; set; }
        public string ParameterName { get; set; }
        public string ParameterValue { get; set; }

        /// <summary>
        /// Returns an empty list, not null, when the alarm has no parameter rows.
        /// </summary>
        public static List<AlarmParameter> GetAlarmParameters(Guid alarmGuid, string connectionString)
        {
            var returnValue = new List<AlarmParameter>();

            using (var table = AlarmsDataAccess.GetAlarmParameters(alarmGuid, connectionString))
            {
                foreach (var row in table)
                {
                    var param = LoadParameterFromRow(row);

                    if (param != null)
                    {
                        returnValue.Add(param);
                    }
                }
            }

            return returnValue;
        }

        public static void SaveAlarmParameters(List<AlarmParameter> alarmParameters, string connectionString)
        {
            // Each parameter is saved by its own data-layer call; an empty list writes nothing,
            // and a null list throws at the foreach.
            foreach (var param in alarmParameters)
            {
                AlarmsDataAccess.SaveAlarmParameter(param, connectionString);
            }
        }

        /// <summary>
        /// All four columns are copied as they are read, with no default put in place of null.
        /// </summary>
        private static AlarmParameter LoadParameterFromRow(Alarms.DataAccess.AlarmsDataSet.AlarmParametersRow row)
        {
            if (row == null)
                return null;

            return new AlarmParameter
            {
                ParameterID = row.ParameterID,
                AlarmGuid = row.AlarmGuid,
                ParameterName = row.ParameterName,
                ParameterValue = row.ParameterValue
            };
        }
    }
}
