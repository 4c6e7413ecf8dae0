using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Xml;
using eDocument.Api.Common;
using eDocument.Model;

namespace eDocument.Core.Model
{
    /// <summary>Whether the changes of an instance's workflow tasks are laid over its model.</summary>
    public enum ApplyTasks
    {
        False,
        True
    }

    /// <summary>
    /// The stored models: "{CoreModelFolder}{instance id}" holds an instance's model and "{CoreModelFolder}{task id}"
    /// what one of its workflow tasks changed, both as the XML of <see cref="CoreModel.ExtractXml"/>.
    /// </summary>
    public interface ICoreModelRepository
    {
        /// <summary>The stored model, or null when there is none.</summary>
        CoreModel GetCoreModelAsObject(Guid instanceId, ApplyTasks applyTasks);

        /// <summary>Stores a model under the id of its instance or task.</summary>
        void SaveCoreModel(Guid id, ICoreModel model);
    }

    public class CoreModelRepository : ICoreModelRepository, IApiService
    {
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IFileSystem _fileSystem;
        private readonly IDbFactory _dbFactory;

        public CoreModelRepository(IConfigurationSettings configurationSettings, IFileSystem fileSystem, IDbFactory dbFactory)
        {
            _configurationSettings = configurationSettings;
            _fileSystem = fileSystem;
            _dbFactory = dbFactory;
        }

        public CoreModel GetCoreModelAsObject(Guid instanceId, ApplyTasks applyTasks)
        {
            CoreModel model = Read(instanceId);
            if (model == null || applyTasks == ApplyTasks.False) return model;

            List<Guid> taskIds;
            using (EdocContext db = _dbFactory.CreateDbContext())
                taskIds = db.InstanceTasks.Where(t => t.RootInstanceId == instanceId).OrderBy(t => t.CreatedOn).Select(t => t.Id).ToList();
            foreach (Guid taskId in taskIds)
            {
                CoreModel changes = Read(taskId);
                if (changes != null) model.ApplyChanges(changes);
            }
            return model;
        }

        public void SaveCoreModel(Guid id, ICoreModel model)
        {
            _fileSystem.Directory.CreateDirectory(_configurationSettings.CoreModelFolder);
            _fileSystem.File.WriteAllText(Path(id), model.ExtractXml().OuterXml);
        }

        private string Path(Guid id)
        {
            return _configurationSettings.CoreModelFolder + id;
        }

        private CoreModel Read(Guid id)
        {
            string path = Path(id);
            if (!_fileSystem.File.Exists(path)) return null;
            string xml = _fileSystem.File.ReadAllText(path);
            var document = new XmlDocument();
            document.LoadXml(xml);
            XmlElement root = document.DocumentElement;
            Guid? Id(string name) => Guid.TryParse(root.GetAttribute(name), out Guid value) ? value : null;

            var model = new CoreModel
            {
                eDocumentTemplateVersionID = Id("templateVersionId") ?? Guid.Empty,
                eDocumentInstanceID = Id("instanceId") ?? Guid.Empty,
                ReferenceNumber = root.HasAttribute("refId") ? root.GetAttribute("refId") : null,
                SubmituserUsername = root.HasAttribute("submitUser") ? root.GetAttribute("submitUser") : null,
                TaskId = Id("taskId"),
                AutosaveId = Id("autosaveId")
            };
            foreach (XmlElement meta in root.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "meta"))
                model.Meta[meta.GetAttribute("name")] = meta.InnerText;
            model.LoadFieldsXml(xml);
            return model;
        }
    }
}
