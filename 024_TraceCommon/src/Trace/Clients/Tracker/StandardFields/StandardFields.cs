/*
 * Wraps StandardFieldDataAccess for one Server. Each public call creates a new data-access object
 * on that server's AldavoDb connection and passes its arguments through unchanged. No state other
 * than the server is kept between calls.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Trace.Common.StandardFields.DataAccess;
using Trace.Common.StandardFields.Models;
using LandaRen.Core.Servers;

namespace Trace.Clients.Tracker.StandardFields
{
    public class StandardFields
    {
        public StandardFields(Server curServer)
        {
            CurrentServer = curServer;
        }

        /// <summary>
        /// Set only by the constructor, which does not check for null. Each method reads its
        /// AldavoDb, so a null server fails only when a method is called.
        /// </summary>
        private Server CurrentServer { get; set; }

        public List<StandardFieldItem> GetStandardFieldDetails(string teamId)
        {
            // This is the team-only lookup. The hospital and department IDs are passed as null to
            // the three-level overload.
            return GetStandardFieldDetails(null, null, teamId);
        }

        /// <summary>
        /// Kept private, so this class reaches the hospital and department levels only through the
        /// team-only wrapper above.
        /// </summary>
        private List<StandardFieldItem> GetStandardFieldDetails(string hospitalId, string departmentId, string teamId)
        {
            StandardFieldDataAccess dataAccess = new StandardFieldDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetStandardFieldDetails(hospitalId, departmentId, teamId);
        }

        public List<StandardFieldMetaDataItem> GetAllFields()
        {
            StandardFieldDataAccess dataAccess = new StandardFieldDataAccess(CurrentServer.AldavoDb);
            return dataAccess.GetAllFields();
        }

        public void Insert(string type, string typeId, Collection<StandardFieldItem> items)
        {
            StandardFieldDataAccess dataAccess = new StandardFieldDataAccess(CurrentServer.AldavoDb);
            dataAccess.Insert(type, typeId, items);
        }

        public void Update(int standardFieldMetaDataId, bool isRequired)
        {
            StandardFieldDataAccess dataAccess = new StandardFieldDataAccess(CurrentServer.AldavoDb);
            dataAccess.Update(standardFieldMetaDataId, isRequired);
        }

        public void Delete(string type, string typeId)
        {
            StandardFieldDataAccess dataAccess = new StandardFieldDataAccess(CurrentServer.AldavoDb);
            dataAccess.Delete(type, typeId);
        }
    }
}
