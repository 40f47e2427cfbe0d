using System.Windows.Input;
using Eltador.Cad.CustomObjects;

namespace Eltador.ViewModels.CustomObjects;

/// <summary>
/// Edits the custom object selected in the CAD. A change is written to the object at once; during
/// a slider drag (between <see cref="BeginChange"/> and <see cref="EndChange"/>) it is only shown as
/// a preview, and the end of the drag writes it.
/// </summary>
public abstract class CustomObjectEditViewModel : ObservableObject
{
    private readonly ICadCustomObjects _cadCustomObjects;
    private bool _isVisible;
    private int _changeDepth;

    protected CustomObjectEditViewModel(ICadCustomObjects cadCustomObjects)
    {
        _cadCustomObjects = cadCustomObjects;
        MoveCommand = new RelayCommand(_ => _ = _cadCustomObjects.EnterEditToolAsync());
    }

    public bool IsVisible
    {
        get => _isVisible;
        set => SetProperty(ref _isVisible, value);
    }

    public ICommand MoveCommand { get; }

    /// <summary>The last write to the CAD, for callers that wait for it.</summary>
    public Task LastWrite { get; private set; } = Task.CompletedTask;

    public void BeginChange() => _changeDepth++;

    public void EndChange()
    {
        if (_changeDepth > 0 && --_changeDepth == 0 && CurrentObject() is { } data)
        {
            LastWrite = _cadCustomObjects.WriteSelectedObjectAsync(data);
        }
    }

    /// <summary>Shows the object the edit controls describe now, or null while nothing is loaded.</summary>
    protected abstract CustomObject? CurrentObject();

    protected void OnEdited()
    {
        if (CurrentObject() is not { } data)
        {
            return;
        }
        LastWrite = _changeDepth > 0
            ? _cadCustomObjects.SetPreviewOfSelectedObjectAsync(data)
            : _cadCustomObjects.WriteSelectedObjectAsync(data);
    }
}
