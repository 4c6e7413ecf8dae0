/*
 * One stored setting row; the provider uses SettingName as key and SettingValue as value.
 */
namespace LandaRen.Core.Configuration.Models
{
    public class ConfigurationSetting
    {
        public int ApplicationConfigId { get; set; }
        public ConfigurationType ApplicationCode { get; set; }
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    }
}
