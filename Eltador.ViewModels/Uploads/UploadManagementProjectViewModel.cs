namespace Eltador.ViewModels.Uploads;

/// <summary>A project in the upload management list: its name and whether it holds uploads ready to migrate.</summary>
public sealed class UploadManagementProjectViewModel(string name) : ObservableObject
{
    private bool _containsMigrationReadyContent;

    public string Name { get; } = name;

    public bool ContainsMigrationReadyContent
    {
        get => _containsMigrationReadyContent;
        set => SetProperty(ref _containsMigrationReadyContent, value);
    }
}
