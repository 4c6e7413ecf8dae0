/*
 * Edit states of patient data: New 0, Editing 1, Saved 2.
 */
namespace Trace.Common.Patients
{
    public enum PatientDataStateEnum
    {
        New = 0,
        Editing = 1,
        Saved = 2
    }
}
