using Eltador.Cad.Views;
using Eltador.ViewModels.EltadorViews;

namespace Eltador.ViewModels.ViewManagement;

/// <summary>A host view in the view lists: its name, document and markers.</summary>
public class ViewItemViewModel(ICadView view, EltadorViewData data, bool hasExplicitSunPosition, bool editingEnabled) : ObservableObject
{
    public ICadView View { get; } = view;

    public EltadorViewData Data { get; } = data;

    public string Name => View.Name;

    public string ProjectName => View.Document.Name ?? string.Empty;

    public bool IsFavorite => Data.IsFavorite;

    /// <summary>The view is linked to a visual-settings preset.</summary>
    public bool IsLinked => Data.VisualPreset is not null;

    public bool HasExplicitSunPosition { get; } = hasExplicitSunPosition;

    /// <summary>False when another view of the document has the same name: the host could not tell them apart.</summary>
    public bool EditingEnabled { get; } = editingEnabled;

    public async Task<ViewProperty[]> GetLockedPropertiesAsync() =>
        (await View.GetLockedPropertiesAsync()).Select(p => p.ToViewProperty()).Distinct().ToArray();
}
