/*
 * Implicit numbering puts InvalidFieldID at 0, so the other members match StandardFieldType's
 * values 1 to 8.
 */
namespace Trace.Common.Clients
{
    public enum StandardFieldIDTypes
    {
        InvalidFieldID,
        PatientLastName,
        PatientFirstName,
        AccountNumber,
        MRN,
        DOB,
        Payer,
        PatientInsuranceID,
        AdmitDate
    }
}
