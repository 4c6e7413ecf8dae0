/*
 * Saves and loads a profile's export settings through a TransferProfileSettingsDataAccess built on
 * each call from CurrentServer.AldavoDb. Create and Update first try the full parameter set and,
 * on any exception, retry once with the form that omits MarkFaxInDoneAfterExport.
 */
using System;
using System.Collections.Generic;
using Trace.Integration.Export.Admin.Profiles.DataAccess;
using LandaRen.Core.Servers;

namespace Trace.Integration.Export.Admin.Profiles
{
    public class Settings
    {
        public Settings(Server currentServer)
        {
            CurrentServer = currentServer;
        }

        public Server CurrentServer { get; set; }

        public List<TransferProfileSettingItem> GetProfileSettings(Guid transferProfileId)
        {
            var da = new TransferProfileSettingsDataAccess(CurrentServer.AldavoDb);

            return da.GetProfileSettings(transferProfileId);
        }

        public List<TransferProfileSettingItem> GetSettings(Guid transferProfileSettingsId)
        {
            var da = new TransferProfileSettingsDataAccess(CurrentServer.AldavoDb);

            return da.GetSettings(transferProfileSettingsId);
        }

        public void Create(TransferProfileParams param)
        {
            var da = new TransferProfileSettingsDataAccess(this.CurrentServer.AldavoDb);

            // Fills an empty id on the caller's own param object, so the caller sees the generated
            // id afterward and both attempts below use the same id.
            if(param.TransferProfileSettingId == Guid.Empty)
            {
                param.TransferProfileSettingId = Guid.NewGuid();
            }

            // The bare catch retries on any failure, not only a schema mismatch; an exception from
            // the retry propagates to the caller, and the first exception is lost.
            try
            {
                da.Create(param);
            }
            catch
            {
                // send backup with old parameters (to save settings on servers schemas that are not updated yet)
                da.CreateWithoutMarkFax(param);
            }
        }

        public void Update(TransferProfileParams param)
        {
            var da = new TransferProfileSettingsDataAccess(CurrentServer.AldavoDb);

            // As in Create, any exception triggers the retry; unlike Create, Update does not fill
            // an empty setting id.
            try
            {
                da.Update(param);
            }
            catch
            {
                // send backup with old parameters (to save settings on servers schemas that are not updated yet)
                da.UpdateWithoutMarkFax(param);
            }
        }

        public void Delete(Guid transferProfileSettingId)
        {
            var da = new TransferProfileSettingsDataAccess(CurrentServer.AldavoDb);
            da.Delete(transferProfileSettingId);
        }
    }
}
