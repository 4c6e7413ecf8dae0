/*
 * Kinds of custom field connector; HL7Physician, value 0, is the only one.
 */
namespace Trace.Common.CustomFields
{
    public enum ConnectorTypes
    {
        HL7Physician
    }

}
