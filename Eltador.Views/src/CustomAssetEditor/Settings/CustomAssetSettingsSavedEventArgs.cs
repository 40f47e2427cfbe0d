/*
 * Carries the settings object that was just written to disk to SettingsSaved subscribers.
 */
using System;

namespace Eltador.Views.CustomAssetEditor.Settings
{
    public class CustomAssetSettingsSavedEventArgs : EventArgs
    {
        public CustomAssetSettings Settings { get; }

        public CustomAssetSettingsSavedEventArgs(CustomAssetSettings settings)
        {
            Settings = settings;
        }
    }
}
