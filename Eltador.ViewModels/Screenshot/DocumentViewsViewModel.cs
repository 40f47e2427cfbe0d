using Eltador.Cad.Documents;

namespace Eltador.ViewModels.Screenshot;

/// <summary>A document in the view picker with its views; its check box picks them all.</summary>
public class DocumentViewsViewModel(ICadDocument document, IReadOnlyList<ViewItemRenderingViewModel> views) : ObservableObject
{
    public ICadDocument Document { get; } = document;

    public string Name => Document.Name ?? string.Empty;

    public IReadOnlyList<ViewItemRenderingViewModel> Views { get; } = views;

    /// <summary>True when all views are picked, false when none, null in between.</summary>
    public bool? IsSelected
    {
        get => Views.All(v => v.IsSelected) ? Views.Count > 0 : Views.Any(v => v.IsSelected) ? null : false;
        set
        {
            foreach (var view in Views)
            {
                view.IsSelected = value == true;
            }
            OnChanged();
        }
    }

    /// <summary>Tells the bindings that the picked views changed.</summary>
    public void OnChanged() => RaisePropertyChanged(nameof(IsSelected));
}
