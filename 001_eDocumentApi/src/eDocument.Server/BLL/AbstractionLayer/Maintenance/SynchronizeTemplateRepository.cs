using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using eDocument.Api.Common;
using eDocument.Model;
using Quartz;

namespace eDocument.Server.BLL.AbstractionLayer.Maintenance
{
    public class SynchronizeTemplateRepository : IApiService
    {
        public void ScheduleJob(IScheduler scheduler)
        {
            IJobDetail job = JobBuilder.Create<SynchronizeTemplateRepositoryJob>()
                                       .WithIdentity(nameof(SynchronizeTemplateRepositoryJob), nameof(SynchronizeTemplateRepositoryJob))
                                       .Build();

            // Every night at 03:00.
            ITrigger trigger = TriggerBuilder.Create()
                                             .WithIdentity(nameof(SynchronizeTemplateRepository), nameof(SynchronizeTemplateRepository))
                                             .WithCronSchedule("0 0 3 * * ?")
                                             .Build();

            scheduler.ScheduleJob(job, trigger);
        }
    }

    /// <summary>
    /// Brings the template repository in line with the database: the forms ({TemplateVersionFolder}/{version id}.json)
    /// and texts ({ResourceFolder}{template id}#{version id}_{culture}.resx) of versions the database no longer has are
    /// removed. Files younger than a day stay, as a version being saved may not be in the database yet.
    /// </summary>
    public class SynchronizeTemplateRepositoryJob : IJob
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SynchronizeTemplateRepositoryJob));
        private readonly IDbFactory _dbFactory;
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IFileSystem _fileSystem;
        private readonly IClock _clock;

        public SynchronizeTemplateRepositoryJob(IDbFactory dbFactory, IConfigurationSettings configurationSettings, IFileSystem fileSystem, IClock clock)
        {
            _dbFactory = dbFactory;
            _configurationSettings = configurationSettings;
            _fileSystem = fileSystem;
            _clock = clock;
        }

        public Task Execute(IJobExecutionContext context)
        {
            HashSet<Guid> versions;
            using (EdocContext db = _dbFactory.CreateDbContext())
                versions = new HashSet<Guid>(db.TemplateVersions.Select(v => v.Id).ToList());
            // A database without versions is taken for a wrong one rather than for an empty repository.
            if (versions.Count == 0)
                return Task.CompletedTask;

            DateTime threshold = _clock.Now.AddDays(-1);
            int removed = Remove(_configurationSettings.TemplateVersionFolder, "*.json", name => name, versions, threshold)
                          + Remove(_configurationSettings.ResourceFolder, "*#*_*.resx", name => name.Substring(name.IndexOf('#') + 1, name.LastIndexOf('_') - name.IndexOf('#') - 1), versions, threshold);
            Log.Info($"Template repository synchronized: {removed} files of removed versions deleted.");
            return Task.CompletedTask;
        }

        private int Remove(string folder, string pattern, Func<string, string> versionOf, HashSet<Guid> versions, DateTime threshold)
        {
            if (!_fileSystem.Directory.Exists(folder))
                return 0;

            int removed = 0;
            foreach (string file in _fileSystem.Directory.GetFiles(folder, pattern))
            {
                if (!Guid.TryParse(versionOf(_fileSystem.Path.GetFileNameWithoutExtension(file)), out Guid versionId)
                    || versions.Contains(versionId) || _fileSystem.File.GetLastWriteTime(file) > threshold)
                    continue;
                _fileSystem.File.Delete(file);
                Log.Debug($"Removed {file}: version {versionId} is not in the database.");
                removed++;
            }
            return removed;
        }
    }
}
