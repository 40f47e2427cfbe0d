/*
 * Opens the renderer window and enters CustomSelection, then adds one item to the scene's
 * selection and runs the contextual panel's apply command. It checks that the mode returns to
 * Idle, that the pick moves into PaperModelCustomizationState, and that re-entering the mode
 * restores the pick.
 */
using Autofac;
using Avalonia.Headless.XUnit;
using Eltador.Cad.RenderingSync;
using Eltador.ViewModels;
using Eltador.ViewModels.PaperModel;
using Eltador.Views.PaperModel;
using static Eltador.Views.Tests.TestViews;

namespace Eltador.Views.Tests;

/// <summary>The paper model's custom selection strip over the renderer window.</summary>
public class PaperModelCustomizationTests
{
    [AvaloniaFact]
    public async Task TheCustomSelectionStripAppliesThePicksAndLeavesTheMode()
    {
        await using var views = await StartAsync();
        FakeCad.Raise(views.Cad.RenderingSync, nameof(ICadRenderingSync.StartRendererRequested));
        var window = await WaitForWindow<RendererWindow>();
        var state = views.Container.Resolve<IApplicationState>();
        var customization = views.Container.Resolve<PaperModelCustomizationState>();
        var selection = views.Container.Resolve<EltadorScene>().Assets.SelectedAssets;

        await state.TryEnterGuiModeAsync(GuiMode.CustomSelection);
        // The apply command below is checked and executed against the window's contextual panel,
        // so that panel must be in place first.
        await WaitFor(() => window.ContextualPanel is PaperModelCustomizationContextualPanel);
        var item = new InteractiveSceneItem(7, "chair");
        selection.Add(item);
        Assert.True(PaperModelCustomizationContextualPanel.ApplyChangesCommand.CanExecute(null, window.ContextualPanel!));
        PaperModelCustomizationContextualPanel.ApplyChangesCommand.Execute(null, window.ContextualPanel!);

        await WaitFor(() => state.GuiMode == GuiMode.Idle && window.ContextualPanel is null);
        // Applying keeps the pick in the customization state and empties the live selection;
        // entering the mode again puts the pick back, and HasChanges stays false because the
        // restored selection matches what was applied.
        Assert.Equal([item], customization.AppliedItems);
        Assert.Empty(selection);
        await state.TryEnterGuiModeAsync(GuiMode.CustomSelection);
        Assert.Equal([item], selection);
        Assert.False(customization.HasChanges);
    }
}
