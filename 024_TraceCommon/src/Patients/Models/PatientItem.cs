/*
 * Represents a patient entered for a document, with visit IDs, identifying fields, page
 * association, state and custom fields. Equality, hashing and ordering all use the same seven
 * fields (last name, first name, account number, record number, birth date, payer and insurance
 * ID), so two items alike in those are equal even when their visit IDs, comments or state differ.
 */
using System;
using System.Collections.ObjectModel;
using Trace.Common.CustomFields;

namespace Trace.Common.Patients.Models
{
    [Serializable()]
    public class PatientItem : IComparable<PatientItem>
    {
        public bool IsUsingExistingVisit { get; set; }
        public int? HL7VisitID { get; set; }
        public int? VisitID { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string AccountNumber { get; set; }
        public string MedicalRecordNumber { get; set; }
        public DateTime? Dob { get; set; }
        public DateTime? AdmitDate { get; set; }
        public string Payer { get; set; }
        public string InsuranceID { get; set; }
        public string Comments { get; set; }
        public string PageAssociation { get; set; }
        public PatientDataStateEnum State { get; set; }
        public Collection<CustomFieldEntry> CustomFields { get; set; }
        public bool IsValid { get; set; }

        /// <summary>
        /// The hash uses the same fields that CompareTo compares, so equal items share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            // Null strings format as empty text and a missing birth date as -1, so a null name and
            // an empty name hash alike; this is allowed, since only unequal items may share a
            // hash.
            return string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}",
                LastName,
                FirstName,
                AccountNumber,
                MedicalRecordNumber,
                Dob.HasValue ? Dob.Value.Ticks : -1L,
                Payer,
                InsuranceID).GetHashCode();
        }

        /// <summary>
        /// Anything that is not a PatientItem, null included, is unequal; otherwise equality defers
        /// to CompareTo.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as PatientItem;
            return item != null &&
                   CompareTo(item) == 0;
        }

        public int CompareTo(PatientItem other)
        {
            if (ReferenceEquals(this, other))
                return 0;

            // A null other sorts before this item.
            if (other == null)
                return 1;

            // Ordinal Comparison standardizes the sorting between 
            // different cultures.

            var intLastName = string.Compare(LastName, other.LastName, StringComparison.Ordinal);
            // Ordinal order is by char code, so "Zed" sorts before "adam", and a null name sorts
            // before an empty one.
            if (intLastName != 0)
                return intLastName;

            var intFirstName = string.Compare(FirstName, other.FirstName, StringComparison.Ordinal);
            if (intFirstName != 0)
                return intFirstName;

            var intPatientAccountNumber = string.Compare(AccountNumber, other.AccountNumber, StringComparison.Ordinal);
            if (intPatientAccountNumber != 0)
                return intPatientAccountNumber;

            var intMedicalRecordNumber = string.Compare(MedicalRecordNumber, other.MedicalRecordNumber, StringComparison.Ordinal);
            if (intMedicalRecordNumber != 0)
                return intMedicalRecordNumber;

            // DateTime DOB comparison kept as nullable is 
            // preferred than using Ordinal Comparison.

            var intDob = Nullable.Compare(Dob, other.Dob);
            // Nullable.Compare puts a missing birth date before any present one and treats two
            // missing dates as equal.
            if (intDob != 0)
                return intDob;

            var intPayer = string.Compare(Payer, other.Payer, StringComparison.Ordinal);
            if (intPayer != 0)
                return intPayer;

            return string.Compare(InsuranceID, other.InsuranceID, StringComparison.Ordinal);
        }
    }
}
