namespace Eltador.ViewModels.UploadsMigration;

/// <summary>Whether the uploads are being moved to the cloud account; renders and uploads wait meanwhile.</summary>
public partial class UploadsMigrationState : ObservableObject
{
    private bool _isMigrating;

    public bool IsMigrating
    {
        get => _isMigrating;
        set => SetProperty(ref _isMigrating, value);
    }
}
