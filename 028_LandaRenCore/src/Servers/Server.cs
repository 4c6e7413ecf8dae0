using System;
using System.Collections.Generic;
using System.Configuration;
using LandaRen.Core.Servers.DataAccess;
using LandaRen.Core.Utilities;

namespace LandaRen.Core.Servers
{
    /// <summary>
    /// The Trace server this program runs against. A new instance takes its connection strings
    /// (AldavoDb, VCTWebDb, ReportingDB) and server values from the program's configuration file;
    /// instances listed by GetUserAccessibleServers carry the values stored for that server.
    /// Serializable, since the voice service hands it to the client as a whole.
    /// </summary>
    [Serializable]
    public class Server
    {
        public Server()
        {
            AldavoDb = GetConnectionString(nameof(AldavoDb));
            VCTWebDb = GetConnectionString(nameof(VCTWebDb));
            ReportingDB = GetConnectionString(nameof(ReportingDB));

            var settings = ConfigurationManager.AppSettings;
            ServerID = Change.ToInt(settings[nameof(ServerID)]);
            ServerName = settings[nameof(ServerName)] ?? Environment.MachineName;
            ReleasePointVal = Change.ToInt(settings[nameof(ReleasePointVal)]);
            IsHl7Supported = Change.ToBool(settings[nameof(IsHl7Supported)]);
            FtpAddress = settings[nameof(FtpAddress)] ?? string.Empty;
            FtpUserName = settings[nameof(FtpUserName)] ?? string.Empty;
            FtpPassword = settings[nameof(FtpPassword)] ?? string.Empty;
        }

        public int ServerID { get; set; }

        public string ServerName { get; set; }

        /// <summary>
        /// Connection string of the main Trace database.
        /// </summary>
        public string AldavoDb { get; set; }

        /// <summary>
        /// Connection string of the users and licence database.
        /// </summary>
        public string VCTWebDb { get; set; }

        /// <summary>
        /// Connection string of the reporting warehouse.
        /// </summary>
        public string ReportingDB { get; set; }

        /// <summary>
        /// The release of the server software as a number; 8 and above is the current generation.
        /// </summary>
        public int ReleasePointVal { get; set; }

        public bool IsHl7Supported { get; set; }

        /// <summary>
        /// Host (and optional port) of the server's media FTP share, used when the media folder is
        /// not reachable as a local path.
        /// </summary>
        public string FtpAddress { get; set; }

        public string FtpUserName { get; set; }

        public string FtpPassword { get; set; }

        /// <summary>
        /// Lists the servers the user may sign in to, read from the users database.
        /// </summary>
        public static List<Server> GetUserAccessibleServers(string userId, string connectionString)
        {
            return new ServerDataAccess(connectionString).GetUserAccessibleServers(userId);
        }

        private static string GetConnectionString(string name)
        {
            return ConfigurationManager.ConnectionStrings[name]?.ConnectionString ?? string.Empty;
        }
    }
}
