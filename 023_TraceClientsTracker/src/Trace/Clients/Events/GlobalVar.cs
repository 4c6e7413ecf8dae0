/*
 * Holds app-wide settings built lazily on the first read of GlobalVar.AppSettings: the constructor
 * creates a Server, keeps it as CurrentServer and copies its AldavoDb value into ConnectionString.
 */
using LandaRen.Core.Servers;

namespace Trace.Clients.Events
{
    public class AppSettings
    {
        public AppSettings()
        {
            LoadSettings();
        }

        private void LoadSettings()
        {
            Server server = new Server();

            ConnectionString = server.AldavoDb;
            CurrentServer = server;
        }
        public Server CurrentServer { get; private set; }

        public string ConnectionString { get; private set; }
    }

    public static class GlobalVar
    {
        private static AppSettings appSettingsValue;
        public static AppSettings AppSettings
        {
            get
            {
                // Only the first read builds the settings; later reads return this cached
                // instance, so the Server is created once.
                if (appSettingsValue == null)
                {
                    appSettingsValue = new AppSettings();
                }
                return appSettingsValue;
            }

        }
    }
}
