/*
 * Loads, saves and validates custom asset settings, raising SettingsSaved after a save and
 * reporting whether settings exist.
 */
using System;

namespace Eltador.Views.CustomAssetEditor.Settings
{
    public interface ICustomAssetSettingsManager
    {
        bool SettingsExist { get; }

        event EventHandler<CustomAssetSettingsSavedEventArgs> SettingsSaved;

        CustomAssetSettings Load();

        void Save(CustomAssetSettings settings);

        public bool Validate();
    }
}
