/*
 * Reads and writes per-user widget settings in the DashboardConfig table, keyed by the pair of
 * user id and widget id. Each method builds a new SqlConnection to AldavoDb from the shared Server
 * and hands it to Dapper, which opens it for that one call. Every value goes in as a parameter.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using Dapper;

using LandaRen.Core.Servers;

namespace Trace.Clients.Tracker.Dashboard.DataAccess
{
    public class DashboardConfigDataAccess
    {
        private readonly Server _server;

        public DashboardConfigDataAccess(Server server)
        {
            _server = server;
        }

        public List<DashboardConfiguration> GetAllConfigurationsForUser(string userId)
        {
            var sql = "SELECT DashboardConfigId, WidgetId, UserId, ConfigurationData FROM [DashboardConfig] WHERE UserId = @userId";
            return new SqlConnection(_server.AldavoDb).Query<DashboardConfiguration>(sql, new { @userId = userId }).ToList();
        }

        public DashboardConfiguration GetWidgetConfigurationForUser(string widgetId, string userId)
        {
            var sql = "SELECT DashboardConfigId, WidgetId, UserId, ConfigurationData FROM [DashboardConfig] WHERE UserId = @userId AND WidgetId = @widgetId";
            // Returns the first matching row, or the type's default when the user has no setting
            // for that widget.
            return new SqlConnection(_server.AldavoDb).Query<DashboardConfiguration>(sql, new { @widgetId = widgetId, @userId = userId }).FirstOrDefault();
        }

        public void UpdateWidgetConfigurationForUser(string widgetId, string userId, string configurationData)
        {
            // Changes nothing and raises no error when no row matches, so a setting has to be
            // inserted before it can be updated.
            var sql = "UPDATE [DashboardConfig] SET ConfigurationData = @configurationData WHERE UserId = @userId AND WidgetId = @widgetId";
            new SqlConnection(_server.AldavoDb).Execute(sql, new { @widgetId = widgetId, @userId = userId, @configurationData = configurationData });
        }

        public void InsertWidgetConfigurationForUser(string widgetId, string userId, string configurationData)
        {
            // The statement does not look for an existing row for the same user and widget before
            // inserting.
            var sql = "INSERT INTO [DashboardConfig] (ConfigurationData, UserId, WidgetId) VALUES(@configurationData,@userId,@widgetId)";
            new SqlConnection(_server.AldavoDb).Execute(sql, new { @widgetId = widgetId, @userId = userId, @configurationData = configurationData });
        }

        public void DeleteWidgetConfigurationForUser(string widgetId, string userId)
        {
            var sql = "DELETE FROM [DashboardConfig] WHERE UserId = @userId AND WidgetId = @widgetId";
            new SqlConnection(_server.AldavoDb).Execute(sql, new { @widgetId = widgetId, @userId = userId });
        }
    }
}
