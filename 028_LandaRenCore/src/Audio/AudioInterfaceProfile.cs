namespace LandaRen.Core.Audio
{
    /// <summary>
    /// One configured connection to a call recorder, with its settings in AudioInterfaceSetting rows.
    /// </summary>
    public class AudioInterfaceProfile
    {
        public int ProfileID { get; set; }
        public string ProfileName { get; set; }
        public AudioInterfaceTypes InterfaceID { get; set; }
        public bool IsActive { get; set; }
    }

    public class AudioInterfaceSetting
    {
        public int SettingID { get; set; }
        public int ProfileID { get; set; }
        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    }
}
