using Eltador.BasicTypes;
using Eltador.Cad.Views;
using Eltador.EltadorSettings;
using Eltador.ViewModels.ViewManagement;

namespace Eltador.ViewModels.Screenshot;

/// <summary>
/// Which of the picked views render in perspective: the view's own camera, unless the visual preset
/// it is linked to forces another projection.
/// </summary>
public class PerspectiveViewsProvider(IEltadorViewDataManager viewDataManager, VisualSettingsManager visualSettingsManager)
{
    private readonly Dictionary<ICadView, bool> _viewIsPerspective = new();

    /// <summary>The picked views, each with whether it renders in perspective.</summary>
    public IReadOnlyDictionary<ICadView, bool> ViewIsPerspectiveLookup => _viewIsPerspective;

    public void UpdateViewsProjectionState(IEnumerable<ViewItemRenderingViewModel>? views)
    {
        _viewIsPerspective.Clear();
        foreach (var view in views ?? [])
        {
            if (!view.IsSelected)
            {
                continue;
            }
            var isPerspective = view.IsPerspective;
            if (viewDataManager.TryGetLinkedSettingsPresetSource(view.View, out var source)
                && CheckViewLinkedPreset(view.View, new PresetReference(source.Identifier, source.Name)) is { } preset
                && visualSettingsManager.TryGetPresetSettingsById(preset.Id, out var settings)
                && settings.TryGetValue<Setting.ProjectionMode>(out var projectionMode)
                && projectionMode.Value != ProjectionModes.Default)
            {
                isPerspective = projectionMode.Value is ProjectionModes.Perspective;
            }
            _viewIsPerspective[view.View] = isPerspective;
        }
    }

    /// <summary>The view's linked preset when it still exists in the view's document; null when it was deleted.</summary>
    public PresetReference? CheckViewLinkedPreset(ICadView view, PresetReference preset) =>
        visualSettingsManager.TryGetPresetSettingsById(preset.Id, out _) ? preset : null;
}
