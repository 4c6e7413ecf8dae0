/*
 * Groups four string values under one object with settable properties.
 */
namespace Trace.VoiceOnDemand.Windows.Models
{
    class AutoLoginItem
    {
        public string parm1 { get; set; }
        public string parm2 { get; set; }
        public string parm3 { get; set; }
        public string parm4 { get; set; }
    }
}
