/*
 * Writes an auto-index event and its custom fields to the database of the configured server. When
 * the configuration flag is on and a UTC stamp is present, DateStamp is first rewritten from that
 * stamp shifted by this server's offset. The string is then parsed, an event record is created,
 * and each custom field is written with the returned event id.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Trace.Common.Clients;
using Trace.Common.Clients.DataAccess;
using Trace.Integration.Lib.Api.Configuration;

namespace Trace.Integration.Lib.Api.AutoIndexEvents.Data
{
    public class AutoIndexEventRepository : IAutoIndexEventRepository
    {
        private IConfigurationProvider Configuration { get; set; }
        
        public AutoIndexEventRepository(IConfigurationProvider configurationProvider)
        {
            this.Configuration = configurationProvider;
        }

        public async Task Create(AutoIndexEvent indexEvent)
        {
            var aldavoDb = this.Configuration.Server.AldavoDb;

            if (this.Configuration.ConvertAutoIndexTimestampToServerTimezone)
            {
                if (indexEvent.DateStampUtc != null)
                {
                    var curEventDateTzAdjusted = indexEvent.DateStampUtc.Value;
                    // Uses the offset in force now, not at the event's time: a UTC stamp of 14:00
                    // on a server at -05:00 becomes 09:00.
                    var utcOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                    curEventDateTzAdjusted = curEventDateTzAdjusted.Add(utcOffset);
                    
                    // Replace the string coming from the AIE client app with a value calculated here that better honors the local timezone of this server.
                    indexEvent.DateStamp = curEventDateTzAdjusted.ToString("o", CultureInfo.InvariantCulture);
                }
            }
            try
            {
                // Parsing uses the current culture, and an unparsable or null DateStamp throws
                // before any record is created. eventDate.DateTime keeps the written clock time
                // and drops the offset, so the example above stores 09:00.
                var eventDate = DateTimeOffset.Parse(indexEvent.DateStamp, null);
                var newEventId = ServerDataAccess.CreateRecord(indexEvent.UserName, indexEvent.Mrn, indexEvent.AccountNumber, indexEvent.UserId, eventDate.DateTime, aldavoDb);
                // A null CustomFields throws after the event row exists, leaving an event without
                // its fields.
                foreach (var customField in indexEvent.CustomFields)
                {
                    // Sets the new event id on the caller's field objects as well, before each is
                    // copied into the client type.
                    customField.AutoIndexEventId = newEventId;
                    var wcfCustomField = new Trace.Common.Clients.AutoIndexCustomField()
                    {
                        AutoIndexCustomFieldId = customField.AutoIndexCustomFieldId,
                        AutoIndexEventId = customField.AutoIndexEventId,
                        CustomFieldId = customField.CustomFieldId,
                        CustomFieldValue = customField.CustomFieldValue
                    };
                    ServerDataAccess.CreateAutoIndexCustomField(wcfCustomField, aldavoDb);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
