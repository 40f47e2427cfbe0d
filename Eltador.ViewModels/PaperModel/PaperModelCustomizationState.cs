/*
 * Keeps the applied set of paper-model objects and the live viewport selection in step with the
 * GUI mode. It reacts to two events: mode changes, which swap the scene selection in or out, and
 * selection changes, which refresh HasChanges. Apply copies the live selection before asking to
 * leave the mode, because leaving clears that selection.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using Autofac;
using Eltador.ViewModels.RendererAssetLibrary;

namespace Eltador.ViewModels.PaperModel;

/// <summary>
/// The paper model's objects picked in the viewport (GuiMode.CustomSelection): entering the mode
/// shows the applied objects as the scene's selection and the pointer tool; the picks differ from
/// the applied ones until they are applied or discarded, either of which leaves the mode.
/// </summary>
public class PaperModelCustomizationState : ObservableObject
{
    private readonly EltadorScene _scene;
    private readonly IApplicationState _applicationState;
    /// <summary>
    /// The set from the last apply. Apply replaces the list; it never changes it in place.
    /// </summary>
    private List<InteractiveSceneItem> _appliedItems = [];

    public PaperModelCustomizationState(EltadorScene scene, IApplicationState applicationState)
    {
        _scene = scene;
        _applicationState = applicationState;
        _scene.Assets.SelectedAssets.CollectionChanged += OnSelectedAssetsChanged;
        _applicationState.GuiModeChanged += OnGuiModeChanged;
    }

    public IReadOnlyList<InteractiveSceneItem> AppliedItems => _appliedItems;

    /// <summary>
    /// Outside CustomSelection this is always false. Inside, only the ids are compared, as sets, so
    /// order and repeats do not count: a selection of [b, a] against applied [a, b] gives no
    /// changes.
    /// </summary>
    public bool HasChanges => _applicationState.GuiMode == GuiMode.CustomSelection
        && !_scene.Assets.SelectedAssets.Select(i => i.Id).ToHashSet().SetEquals(_appliedItems.Select(i => i.Id));

    public void AddHandler(EventHandler<PropertyChangedEventArgs> handler, ILifetimeScope lifetime, params string[] propertyNames) =>
        PropertyChangedWeakEventManager.AddHandler(this, handler, lifetime, propertyNames);

    public Task ApplyChangesAsync()
    {
        // The copy must come before LeaveAsync. Leaving the mode runs OnGuiModeChanged, which
        // clears the scene selection.
        _appliedItems = _scene.Assets.SelectedAssets.ToList();
        RaisePropertyChanged(nameof(AppliedItems));
        return LeaveAsync();
    }

    public Task DiscardChangesAsync() => LeaveAsync();

    /// <summary>
    /// Apply and discard both end here. The mode change event, not this method, clears the viewport
    /// selection.
    /// </summary>
    private Task LeaveAsync() => _applicationState.TryEnterGuiModeAsync(GuiMode.Idle);

    private void OnGuiModeChanged(object? sender, GuiModeChangedEventArgs e)
    {
        // On entry, the pointer tool becomes active and the last applied set is shown as the
        // selection. Any picks not applied before are lost.
        if (e.NewMode == GuiMode.CustomSelection)
        {
            _scene.Assets.ActiveTool = AssetInteractionTool.SelectTarget;
            ReplaceSelection(_appliedItems);
        }
        else if (e.OldMode == GuiMode.CustomSelection)
        {
            // Leaving the mode by any route, apply or discard, empties the scene selection.
            ReplaceSelection([]);
        }
    }

    private void ReplaceSelection(IEnumerable<InteractiveSceneItem> items)
    {
        var selection = _scene.Assets.SelectedAssets;
        selection.Clear();
        foreach (var item in items)
        {
            selection.Add(item);
        }
        // Raised again after the swap because HasChanges also depends on the GUI mode, which has
        // just changed.
        RaisePropertyChanged(nameof(HasChanges));
    }

    /// <summary>
    /// Any change to the scene selection can change whether it differs from the applied set.
    /// </summary>
    private void OnSelectedAssetsChanged(object? sender, NotifyCollectionChangedEventArgs e) => RaisePropertyChanged(nameof(HasChanges));
}
