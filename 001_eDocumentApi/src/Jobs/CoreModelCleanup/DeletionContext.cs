/*
 * Moves one instance's core model file and its attachment files into a per-instance temp folder,
 * from which they can be moved back or deleted for good. The constructor creates that folder and
 * refuses to run if it already exists. DeleteCoreModelFile records the original and staged model
 * paths that RestoreCoreModel later relies on, so it must run before a restore for the model to
 * come back. With dryRun set, nothing is moved, and RestoreFiles returns before doing anything.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Common.Logging;

using eDocument.Api.Common;
using eDocument.Model;
using eDocument.Server;

using Newtonsoft.Json.Linq;

using Quartz;

using Category = eDocument.Model.Category;
using Task = System.Threading.Tasks.Task;
using eDocument.Core.Model;
using eDocument.Server.BLL.AbstractionLayer;
using System.IO.Abstractions;

namespace eDocument.Api.Jobs.CoreModelCleanup
{
	public class DeletionContext
	{
		private static readonly ILog Log = LogManager.GetLogger<DeletionContext>();
		private readonly Instance _instance;
		private readonly bool _dryRun;
		private readonly IConfigurationSettings _configurationSettings;
		private readonly IFileSystem _fileSystem;
		private readonly string _deleteFolderPath;
		private readonly string _attachmentsPath;
		private string _deletedCoreModelPath;
		private string _originalCoreModelPath;

		/// <summary>
		/// Throws for a null instance, an empty Id, or an existing temp folder; the folder is
		/// created even in a dry run.
		/// </summary>
		public DeletionContext(Instance instance, bool dryRun, IConfigurationSettings configurationSettings, IFileSystem fileSystem)
		{
			if (instance == null)
				throw new ArgumentNullException(nameof(instance));

			if (instance.Id == Guid.Empty)
				throw new ArgumentException("instance.id cannot be Guid.Empty.", nameof(instance));

			_instance = instance;
			_dryRun = dryRun;
			_configurationSettings = configurationSettings;
			_fileSystem = fileSystem;
			_attachmentsPath = _configurationSettings.AttachmentRepositoryFolder;

			_deleteFolderPath = $"{_configurationSettings.CoreModelFolder}/delete_{_instance.Id}";
			if (_fileSystem.Directory.Exists(_deleteFolderPath))
				throw new Exception("Temp folder already exists: " + _deleteFolderPath);

			_fileSystem.Directory.CreateDirectory(_deleteFolderPath);
		}

		public void DeleteCoreModelFile()
		{
			// These two paths are set here even in a dry run; RestoreCoreModel uses them to decide
			// whether to move anything.
			_originalCoreModelPath = _configurationSettings.CoreModelFolder + _instance.Id.ToString();
			_deletedCoreModelPath = $"{_deleteFolderPath}/{_instance.Id}";

			if (_fileSystem.File.Exists(_originalCoreModelPath))
			{
				if (!_dryRun)
				{
					_fileSystem.File.Move(_originalCoreModelPath, _deletedCoreModelPath);
					Log.Debug(_instance.RefId + " - move CoreModel to temp folder");
				}
				else
				{
					Log.Debug(_instance.RefId + " - dry run - not moving CoreModel");
				}
			}
			else
			{
				Log.Debug(_instance.RefId + " - CoreModel not found.");
			}
		}

		public void DeleteAttachmentFiles()
		{
			// Matches files whose name is the instance Id followed by an underscore, such as
			// "{Id}_scan.pdf"; the staged model file, named just the Id, never matches.
			var searchPattern = _instance.Id.ToString() + "_*";
			var attachments = _fileSystem.Directory.GetFiles(_attachmentsPath, searchPattern);
			if (attachments.Length > 0)
			{
				Log.Debug($"{_instance.RefId} - found {attachments.Length} attachments.");

				foreach (var attachment in attachments)
				{
					if (!_dryRun)
					{
						Log.Debug(_instance.RefId + " - moving attachment '" + attachment + "' to temp folder.");

						// FileInfo is used only for the bare file name, so each attachment keeps
						// its name inside the temp folder.
						var f = new FileInfo(attachment);
						var oldFilePath = attachment;
						var newFilePath = _deleteFolderPath + "/" + f.Name;

						_fileSystem.File.Move(oldFilePath, newFilePath);
					}
					else
					{
						Log.Debug(_instance.RefId + " - dryRun, NOT moving attachment '" + attachment + "'.");
					}
				}
			}
			else
			{
				Log.Debug(_instance.RefId + " - no attachments.");
			}
		}

		public void RestoreFiles()
		{
			if (!_dryRun)
				Log.Debug(_instance.RefId + " - restoring files.");
			else
			{
				Log.Debug(_instance.RefId + " - dryRun, NOT restoring files.");
				return;
			}

			// Both moves must come before the non-recursive Delete below, which throws if any file
			// is still left in the temp folder.
			RestoreCoreModel();
			RestoreAttachments();

			// Delete temp folder (should be empty at this point)
			_fileSystem.Directory.Delete(this._deleteFolderPath, false);
		}

		private void RestoreAttachments()
		{
			var searchPattern = _instance.Id.ToString() + "_*";

			var attachments = _fileSystem.Directory.GetFiles(_deleteFolderPath, searchPattern);

			if (attachments.Length > 0)
			{
				Log.Debug($"{_instance.RefId} - found {attachments.Length} attachments to restore.");

				foreach (var attachment in attachments)
				{
					Log.Debug(_instance.RefId + " - restoring attachment '" + attachment + "' from temp folder.");

					var f = new FileInfo(attachment);
					var oldFilePath = attachment;
					// Files go back to AttachmentRepositoryFolder under their unchanged names,
					// reversing the move in DeleteAttachmentFiles.
					var newFilePath = _attachmentsPath + "/" + f.Name;

					_fileSystem.File.Move(oldFilePath, newFilePath);
				}
			}
			else
			{
				Log.Debug(_instance.RefId + " - no attachments to restore.");
			}
		}

		private void RestoreCoreModel()
		{
			// Move CoreModel back to original location
			if (!string.IsNullOrWhiteSpace(_originalCoreModelPath))
			{
				// The staged file is missing when the model was absent at deletion time, so it is
				// logged and skipped.
				if (_fileSystem.File.Exists(_deletedCoreModelPath))
				{
					_fileSystem.File.Move(_deletedCoreModelPath, _originalCoreModelPath);
				}
				else
				{
					Log.Debug(_instance.RefId + " - not moving model, no file @ _deletedCoreModelPath.");
				}
			}
			else
			{
				Log.Debug(_instance.RefId + " - not moving model, _originalCoreModelPath was not set.");
			}
		}

		public void PermanentlyDeleteFiles()
		{
			Log.Debug(_instance.RefId + " - deleting the temp folder.");
			// The recursive delete removes the folder together with every staged file in it.
			this._fileSystem.Directory.Delete(this._deleteFolderPath, true);
		}
	}
}
