using CommunityToolkit.Mvvm.ComponentModel;

namespace Eltador.Views.CustomAssetEditor.Settings
{
    /// <summary>
    /// Folder settings shared with the editor, stored as JSON, with change notification for
    /// bindings.
    /// </summary>
    public class CustomAssetSettings : ObservableObject
    {
        private string _projectDirectory;
        private string _outputDirectory;

        public string ProjectDirectory
        {
            get => _projectDirectory;
            set => SetProperty(ref _projectDirectory, value);
        }

        public string OutputDirectory
        {
            get => _outputDirectory;
            set => SetProperty(ref _outputDirectory, value);
        }

        /// <summary>
        /// Copies the folder values into a new instance; fine while every field is an immutable string.
        /// </summary>
        public CustomAssetSettings Clone()
            => new CustomAssetSettings
            {
                ProjectDirectory = ProjectDirectory,
                OutputDirectory = OutputDirectory
            };
    }
}
