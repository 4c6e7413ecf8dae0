/*
 * Gives callers that hold a Server access to physician fax maintenance and the signature provider
 * search. It passes the server's AldavoDb value as the connection string to a new
 * PhysicianDataAccess on each call.
 */
using System.Collections.Generic;
using Trace.Common.Physician.DataAccess;
using Trace.Common.Physician.Models;
using Trace.Common.Vendors.Docubee.Models;
using LandaRen.Core.Servers;

namespace Trace.Common.Physician
{
    /// <summary>
    /// Facade over PhysicianDataAccess for the server's AldavoDb; every call opens its own
    /// connection, so no state is held between calls.
    /// </summary>
    public class Physicians
    {
        private readonly Server currentServer;

        #region Constructors & Destructors

        public Physicians(Server server)
        {
            currentServer = server;
        }

        #endregion

        #region Methods

        public List<FaxNameItem> GetFaxList()
        {
            return new PhysicianDataAccess(currentServer.AldavoDb).GetFaxList();
        }

        /// <summary>
        /// Inserts by physician name, while the delete and update methods below use the numeric
        /// physician id.
        /// </summary>
        public void SaveFaxNumber(string physician, string fax)
        {
            var data = new PhysicianDataAccess(currentServer.AldavoDb);
            data.InsertPhysicianFax(physician, fax);
        }

        public void DeleteFaxNumber(int physicianId)
        {
            var data = new PhysicianDataAccess(currentServer.AldavoDb);
            data.DeletePhysician(physicianId);
        }

        public void UpdateFaxNumber(int physicianId, string fax)
        {
            var data = new PhysicianDataAccess(currentServer.AldavoDb);
            data.UpdateFaxNumber(physicianId, fax);
        }
        
        /// <summary>
        /// Returns at most 250 matches, each with both a mobile phone and an email, ordered by
        /// first name and then last name.
        /// </summary>
        public List<TracePatientPhysicianMatchItem> SearchProvidersForSignature(string firstName, string lastName)
        {
            return new PhysicianDataAccess(currentServer.AldavoDb).GetPhysicianMatchList(firstName, lastName);
        }
        #endregion
    }
}
