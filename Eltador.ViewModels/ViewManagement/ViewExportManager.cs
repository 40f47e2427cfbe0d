/*
 * Holds the shared export-in-progress flag and raises a property change through SetProperty.
 */
namespace Eltador.ViewModels.ViewManagement;

public partial class ViewExportManager : ObservableObject, IViewExportManager
{
    private bool _isExportInProgress;

    public bool IsExportInProgress
    {
        get => _isExportInProgress;
        set => SetProperty(ref _isExportInProgress, value);
    }
}
