/*
 * A flat physician record exchanged with external APIs. PhysiciansDataAccess hands the whole
 * object to stored procedures through Dapper, so each public property name becomes a parameter
 * name, and result columns map back by name. Renaming a property therefore changes what those
 * procedures receive and return. PhysiciansService requires FacilityId, FirstName, LastName, City
 * and State, and finds an existing row by ExternalId together with FacilityId.
 */
using System.Linq;

namespace Trace.Integration.Lib.Api.Models
{
    /// <summary>
    /// Model class to define a physician, consumed from external APIs
    /// </summary>
    public class Physician
    {
        /// <summary>
        /// Left at 0 for a new physician. PhysiciansService copies in the stored id before an
        /// update.
        /// </summary>
        public int PhysicianId { get; set; }
        public string FederalTaxID { get; set; }
        public string StateLicenseNum { get; set; }
        public string MedicareProvNum { get; set; }
        public string MedcaidProvNum { get; set; }
        public string UPIN { get; set; }
        public string ETIN { get; set; }
        public string NPI { get; set; }
        public string PIN { get; set; }
        public string FullName { get; set; }
        public string FullNamePronun { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string NameSuffix { get; set; }
        public string Addr1 { get; set; }
        public string Addr2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Speciality { get; set; }
        public string ExternalId { get; set; }
        public bool IsHidden { get; set; }
        public int FacilityId { get; set; }
        public string FacilityName { get; set; }
    }
}
