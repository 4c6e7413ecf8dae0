/*
 * Audio interface choice; None is 0 and so the default value, Engage is 1.
 */
namespace LandaRen.Core.Audio
{
    public enum AudioInterfaceTypes
    {
        None,
        Engage
    }
}
