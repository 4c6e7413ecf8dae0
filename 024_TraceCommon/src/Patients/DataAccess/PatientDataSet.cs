using System;
using System.Data;
using Trace.Common.Data;

namespace Trace.Common.Patients.DataAccess
{
    /// <summary>
    /// Typed tables of the patient visit queries in PatientDataAccess.
    /// </summary>
    public static class PatientDataSet
    {
        public class PatientsDataTable : TypedDataTable<PatientsRow>
        {
            public PatientsDataTable() : base("Patients", b => new PatientsRow(b),
                ("VisitID", typeof(int)), ("HL7_VisitID", typeof(int)), ("PatientName", typeof(string)), ("PatientFirstName", typeof(string)),
                ("PatientLastName", typeof(string)), ("PatientAccountNumber", typeof(string)), ("MedicalRecordNumber", typeof(string)),
                ("PatientDob", typeof(DateTime)), ("AdmitDate", typeof(DateTime)), ("InsuranceCompanyName", typeof(string)),
                ("PolicyNumber", typeof(string)), ("SiteID", typeof(string)))
            {
            }
        }

        public class PatientsRow : TypedDataRow
        {
            internal PatientsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int VisitID { get => Get<int>("VisitID"); set => Set("VisitID", value); }
            public int HL7_VisitID { get => Get<int>("HL7_VisitID"); set => Set("HL7_VisitID", value); }
            public string PatientName { get => Get<string>("PatientName"); set => Set("PatientName", value); }
            public string PatientFirstName { get => Get<string>("PatientFirstName"); set => Set("PatientFirstName", value); }
            public string PatientLastName { get => Get<string>("PatientLastName"); set => Set("PatientLastName", value); }
            public string PatientAccountNumber { get => Get<string>("PatientAccountNumber"); set => Set("PatientAccountNumber", value); }
            public string MedicalRecordNumber { get => Get<string>("MedicalRecordNumber"); set => Set("MedicalRecordNumber", value); }
            public DateTime PatientDob { get => Get<DateTime>("PatientDob"); set => Set("PatientDob", value); }
            public DateTime AdmitDate { get => Get<DateTime>("AdmitDate"); set => Set("AdmitDate", value); }
            public string InsuranceCompanyName { get => Get<string>("InsuranceCompanyName"); set => Set("InsuranceCompanyName", value); }
            public string PolicyNumber { get => Get<string>("PolicyNumber"); set => Set("PolicyNumber", value); }
            public string SiteID { get => Get<string>("SiteID"); set => Set("SiteID", value); }
            public bool IsVisitIDNull() => IsNull("VisitID");
            public bool IsHL7_VisitIDNull() => IsNull("HL7_VisitID");
            public bool IsPatientNameNull() => IsNull("PatientName");
            public bool IsPatientFirstNameNull() => IsNull("PatientFirstName");
            public bool IsPatientLastNameNull() => IsNull("PatientLastName");
            public bool IsPatientAccountNumberNull() => IsNull("PatientAccountNumber");
            public bool IsMedicalRecordNumberNull() => IsNull("MedicalRecordNumber");
            public bool IsPatientDobNull() => IsNull("PatientDob");
            public bool IsAdmitDateNull() => IsNull("AdmitDate");
            public bool IsInsuranceCompanyNameNull() => IsNull("InsuranceCompanyName");
            public bool IsPolicyNumberNull() => IsNull("PolicyNumber");
            public bool IsSiteIDNull() => IsNull("SiteID");
        }

        public class PatientIdsDataTable : TypedDataTable<PatientIdsRow>
        {
            public PatientIdsDataTable() : base("PatientIds", b => new PatientIdsRow(b), ("VisitID", typeof(int)), ("HL7_VisitID", typeof(int)))
            {
            }

            public PatientIdsRow NewPatientIdsRow() => NewTypedRow();
        }

        public class PatientIdsRow : TypedDataRow
        {
            internal PatientIdsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int VisitID { get => Get<int>("VisitID"); set => Set("VisitID", value); }
            public int HL7_VisitID { get => Get<int>("HL7_VisitID"); set => Set("HL7_VisitID", value); }
            public bool IsVisitIDNull() => IsNull("VisitID");
            public bool IsHL7_VisitIDNull() => IsNull("HL7_VisitID");
            public void SetVisitIDNull() => Set("VisitID", null);
            public void SetHL7_VisitIDNull() => Set("HL7_VisitID", null);
        }
    }
}
