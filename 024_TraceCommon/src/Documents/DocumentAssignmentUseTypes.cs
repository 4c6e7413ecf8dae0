/*
 * Document assignment scopes: All, value 0, or Fax, value 1.
 */
namespace Trace.Common.Documents
{
    public enum DocumentAssignmentUseTypes
    {
        All,
        Fax
    }
}
