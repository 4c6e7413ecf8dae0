/*
 * Gives hospital lookups and edits through HospitalDataAccess. The constructor that takes a
 * connection string sets only ConnectionString and leaves CurrentServer null. The constructor that
 * takes a Server sets both. Only GetHospitalList reads ConnectionString. Every other instance
 * method reads CurrentServer.AldavoDb on each call, so an instance built from a string supports
 * GetHospitalList alone. The static description lookups take their own connection string and
 * sanitize it, so they need no instance.
 */
using System.Collections.Generic;
using System.Data;
using Trace.Common.Setup.DataAccess;
using Trace.Common.Setup.Models;
using LandaRen.Core.Servers;
using LandaRen.Core.Utilities;

namespace Trace.Common.Setup
{
    public class Hospital
    {
        public Hospital (string connectionString)
        {
            // The raw string is passed through SanitizeConnectionString before use. The Server
            // constructor takes AldavoDb as it stands, without that step.
            ConnectionString = StringExtensions.SanitizeConnectionString ( connectionString );
        }

        /// <summary>
        /// AldavoDb is copied into ConnectionString once, here. GetHospitalList keeps using that
        /// copy, while the other methods read the server's current value.
        /// </summary>
        public Hospital (Server curServer)
        {
            CurrentServer = curServer;
            ConnectionString = CurrentServer.AldavoDb;
        }

        private string ConnectionString { get; set; }

        /// <summary>
        /// Stays null when the object is built from a connection string.
        /// </summary>
        protected Server CurrentServer { get; set; }

        public HospitalDataSet GetHospitalInfrastructure ()
        {
            var data = new HospitalDataAccess ( CurrentServer.AldavoDb );
            return data.GetHospitalInfrastructure ();
        }

        /// <summary>
        /// A fresh DataSet is handed to the data layer by ref, so that call may fill it or replace
        /// it. Whatever instance it leaves is returned.
        /// </summary>
        public DataSet GetHospitalList ()
        {
            var dataSet = new DataSet ();
            var data = new DataAccess.HospitalDataAccess ( ConnectionString );
            data.GetHospitalList ( ref dataSet );

            return dataSet;
        }

        public HospitalDataSet.HospitalsDataTable GetHospitals ()
        {
            var data = new HospitalDataAccess ( CurrentServer.AldavoDb );
            return data.GetHospitals ();
        }

        /// <summary>
        /// Returns HospitalItem objects rather than a typed table, for callers that only need the
        /// master id, ID and name.
        /// </summary>
        public IEnumerable<HospitalItem> GetHospitalItems ()
        {
            var data = new HospitalDataAccess ( CurrentServer.AldavoDb );
            return data.GetHospitalItems ();
        }

        public HospitalDataSet.HospitalsDataTable GetHospitalsForUser (string userId)
        {
            var data = new HospitalDataAccess ( CurrentServer.AldavoDb );
            return data.GetHospitalsForUser ( userId );
        }

        public HospitalDataSet.HospitalsDataTable GetCustomerHospitals ()
        {
            var data = new HospitalDataAccess ( CurrentServer.AldavoDb );
            return data.GetCustomerHospitals ();
        }

        /// <summary>
        /// The static overloads sanitize the string they are given, as the string constructor does.
        /// The instance overloads pass AldavoDb unchanged.
        /// </summary>
        public static string GetDepartmentDescription (string hospitalID, string departmentID,
            string aldavoConnectionString)
        {
            var data = new HospitalDataAccess ( StringExtensions.SanitizeConnectionString ( aldavoConnectionString ) );
            return data.GetDepartmentDescription ( hospitalID, departmentID );
        }

        public string GetDepartmentDescription (string hospitalID, string departmentID)
        {
            var data = new HospitalDataAccess ( CurrentServer.AldavoDb );
            return data.GetDepartmentDescription ( hospitalID, departmentID );
        }

        public static string GetHospitalDescription (string hospitalID, string aldavoConnectionString)
        {
            var data = new HospitalDataAccess ( StringExtensions.SanitizeConnectionString ( aldavoConnectionString ) );
            return data.GetHospitalDescription ( hospitalID );
        }

        public string GetHospitalDescription (string hospitalID)
        {
            var data = new HospitalDataAccess ( CurrentServer.AldavoDb );
            return data.GetHospitalDescription ( hospitalID );
        }

        public static string GetTeamDescription (string team, string aldavoConnectionString)
        {
            var data = new HospitalDataAccess ( StringExtensions.SanitizeConnectionString ( aldavoConnectionString ) );
            return data.GetTeamDescription ( team );
        }

        public string GetTeamDescription (string team)
        {
            var data = new HospitalDataAccess ( CurrentServer.AldavoDb );
            return data.GetTeamDescription ( team );
        }

        /// <summary>
        /// The bool comes straight from HospitalDataAccess.Update; this layer neither checks the
        /// IDs nor interprets the result.
        /// </summary>
        public bool Update (string hospitalID, string updateHospitalID, string updateHospitalName)
        {
            var data = new HospitalDataAccess ( CurrentServer.AldavoDb );
            return data.Update ( hospitalID, updateHospitalID, updateHospitalName );
        }

        /// <summary>
        /// Returns nothing, unlike Update and AddHospital, so callers get no success flag from
        /// here.
        /// </summary>
        public void Delete (string hospitalID)
        {
            var data = new HospitalDataAccess ( CurrentServer.AldavoDb );
            data.Delete ( hospitalID );
        }

        /// <summary>
        /// The bool result is passed through from HospitalDataAccess.AddHospital unchanged.
        /// </summary>
        public bool AddHospital (string hospitalID, string hospitalName)
        {
            var data = new HospitalDataAccess ( CurrentServer.AldavoDb );
            return data.AddHospital ( hospitalID, hospitalName );
        }
    }
}
