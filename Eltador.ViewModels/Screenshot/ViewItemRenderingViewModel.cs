using Eltador.Cad.Documents;
using Eltador.Cad.Views;

namespace Eltador.ViewModels.Screenshot;

/// <summary>A host view in the view picker: its name, markers and whether it is picked.</summary>
public class ViewItemRenderingViewModel(ICadView view, bool isFavorite, bool isLinkedToPreset, bool hasExplicitSunPosition, bool isPerspective)
    : ObservableObject
{
    private bool _isSelected;

    public ICadView View { get; } = view;

    public ICadDocument Document => View.Document;

    public string Name => View.Name;

    public bool IsFavorite { get; } = isFavorite;

    public bool IsLinkedToPreset { get; } = isLinkedToPreset;

    public bool HasExplicitSunPosition { get; } = hasExplicitSunPosition;

    /// <summary>The view's camera is a perspective one (not parallel projection).</summary>
    public bool IsPerspective { get; } = isPerspective;

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }
}
