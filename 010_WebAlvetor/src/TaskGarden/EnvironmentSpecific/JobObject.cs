/*
 * Returns the Windows job object implementation behind the platform-neutral IJobObject interface.
 */
using WebAlvetor.TaskGarden.Windows;

namespace WebAlvetor.TaskGarden.EnvironmentSpecific
{
    static class JobObject
    {
        public static IJobObject Create()
        {
            return new WebAlvetor.TaskGarden.Windows.JobObject();
        }
    }
}
