/*
 * Keeps custom asset editor settings as a JSON file in the local user data directory. Load falls
 * back to empty default settings when the file is missing, unreadable or malformed. Save
 * overwrites the file and then raises SettingsSaved. Validate requires the file to exist and both
 * configured directories to be present on disk.
 */
using Eltador.Common;
using Eltador.FileSystem;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace Eltador.Views.CustomAssetEditor.Settings
{
    public class CustomAssetSettingsManager : ICustomAssetSettingsManager
    {
        private readonly IFileSystemProvider _fileSystemProvider;
        private readonly string _settingsPath;

        public bool SettingsExist => _fileSystemProvider.Exists(_settingsPath);

        public event EventHandler<CustomAssetSettingsSavedEventArgs> SettingsSaved;

        public CustomAssetSettingsManager(IFileSystemProvider fileSystemProvider, IApplicationDirectories applicationDirectories)
        {
            _fileSystemProvider = fileSystemProvider;
            _settingsPath = Path.Combine(applicationDirectories.LocalUserData, "CustomAssetEditorSettings.json");
        }

        public CustomAssetSettings Load()
        {
            if (!SettingsExist)
            {
                return new CustomAssetSettings();
            }

            try
            {
                var json = _fileSystemProvider.ReadAllText(_settingsPath);
                // JObject.Parse throws unless the text is a JSON object; that exception and read
                // errors land in the catch below.
                var settings = JObject.Parse(json).ToObject<CustomAssetSettings>();
                return settings ?? new CustomAssetSettings();
            }
            catch
            {
                // we do not want to handle a read error at this stage, but we want to return a default settings object
                return new CustomAssetSettings();
            }
        }

        public void Save(CustomAssetSettings settings)
        {
            // Serializes the public properties, ProjectDirectory and OutputDirectory, and replaces
            // any existing file content.
            var jsonObject = JObject.FromObject(settings);

            _fileSystemProvider.WriteAllText(_settingsPath, jsonObject.ToString());
            // Subscribers receive the same instance that was passed in, and the event is raised
            // only after the write returns.
            SettingsSaved?.Invoke(this, new CustomAssetSettingsSavedEventArgs(settings));
        }

        public bool Validate()
        {
            if (!SettingsExist)
            {
                return false;
            }

            var settings = Load();
            // A missing file already returned false above. Otherwise both directories must exist
            // for the settings to count as valid.
            return _fileSystemProvider.DirectoryExists(settings.ProjectDirectory)
                && _fileSystemProvider.DirectoryExists(settings.OutputDirectory);
        }
    }
}
