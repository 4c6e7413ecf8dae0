/*
 * Standard patient fields numbered 1 to 8, the same numbers the matching members have in
 * StandardFieldIDTypes, where InvalidFieldID takes 0.
 */
namespace Trace.Common.StandardFields
{
    public enum StandardFieldType
    {
        PatientLastName = 1,
        PatientFirstName = 2,
        AccountNumber = 3,
        MedicalRecordNumber = 4,
        DateOfBirth = 5,
        Payer = 6,
        PatientInsuranceID = 7,
        AdmitDate = 8
    
    }
}
