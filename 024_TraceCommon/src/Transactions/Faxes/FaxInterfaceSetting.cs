/*
 * Loads and saves named settings of a fax interface through FaxDataAccess, sanitizing the
 * connection string first. The interface type enum is sent as its int value and cast back on each
 * row.
 */
using System;
using System.Collections.Generic;
using Trace.Common.Transactions.Faxes.DataAccess;
using Trace.Common.Transactions.Faxes.Models;
using LandaRen.Core.Utilities;

namespace Trace.Common.Transactions.Faxes
{
    public class FaxInterfaceSetting
    {
        public Guid SettingID { get; set; }
        public FaxInterfaceTypes InterfaceID { get; set; }
        public string SettingName { get; set; }
        public string SettingValue { get; set; }

        /// <summary>
        /// Null rows become null in LoadFromRow and are skipped, so the list can be shorter than
        /// the rows returned; no rows give an empty list.
        /// </summary>
        public static List<FaxInterfaceSetting> GetAllSettingsForFaxInterface(FaxInterfaceTypes faxInterfaceType, string connectionString)
        {
            var settingsData = FaxDataAccess.GetAllSettingForFaxInterface((int) faxInterfaceType, connectionString.SanitizeConnectionString());
            var settings = new List<FaxInterfaceSetting>();

            foreach (var settingData in settingsData)
            {
                var setting = LoadFromRow(settingData);
                if (setting != null)
                    settings.Add(setting);
            }

            return settings;
        }

        public static void SaveSetting(FaxInterfaceSetting interfaceSetting, string connectionString)
        {
            FaxDataAccess.SaveFaxInterfaceSetting(interfaceSetting, connectionString.SanitizeConnectionString());
        }

        /// <summary>
        /// Reports whether a setting with this SettingID exists; the interface type plays no part
        /// in the check.
        /// </summary>
        public static Boolean SettingExists(Guid settingId, string connectionString)
        {
            return FaxDataAccess.FaxInterfaceSettingExists(settingId, connectionString.SanitizeConnectionString());
        }

        private static FaxInterfaceSetting LoadFromRow(FaxInterfaceSettingData row)
        {
            if (row == null) return null;
            return new FaxInterfaceSetting
            {
                SettingID = row.SettingID,
                InterfaceID = (FaxInterfaceTypes)row.InterfaceID,
                SettingName = row.SettingName,
                SettingValue = row.SettingValue
            };
        }
    }
}
