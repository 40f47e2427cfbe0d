/*
 * Drives commands, toolbars, menus, context menus and the Common plugin observer through
 * UiFactory, then checks what the Ruby host sees. SketchupHost calls simulate toolbar clicks,
 * context-menu builds and event-loop ticks, and their results are read back as Ruby values. The
 * Common test defines a minimal Ruby module to stand in for the plugin.
 */
using Eltador.Sketchup.SketchupApi.RubyImpl.UI;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Tests;

public class UiTests
{
    [Fact]
    public void AToolbarCommandIsValidatedAndInvoked() => Host.Run((_, _) =>
    {
        var ui = new UiFactory();
        var command = ui.CreateCommand("Render");
        command.ToolTip = "Start rendering";
        var enabled = true;
        var runs = 0;
        // The validation handler reads enabled on every call, so flipping it later changes the
        // outcome of the next click.
        command.SetValidationProc += (_, e) => e.IsEnabled = enabled;
        command.Executed += (_, _) => runs++;
        var toolbar = ui.CreateToolbar("Eltador");
        toolbar.AddItem(command);
        toolbar.Show();

        // Clicks toolbar item 0; true means the command was enabled and ran.
        Assert.True((bool)Host.Eval("SketchupHost.click('Eltador', 0)"));
        enabled = false;
        // When disabled, the click returns false and Executed does not fire, so runs stays at 1.
        Assert.False((bool)Host.Eval("SketchupHost.click('Eltador', 0)"));

        Assert.Equal(1, runs);
        Assert.True(toolbar.IsVisible);
        Assert.Equal("Start rendering", command.ToolTip);
        // The menu text defaults to the name given to CreateCommand.
        Assert.Equal("Render", command.MenuText);
    });

    [Fact]
    public void ACheckedCommandReportsTheCheckedState() => Host.Run((_, _) =>
    {
        var ui = new UiFactory();
        var command = ui.CreateCommand("Live link");
        command.SetValidationProc += (_, e) => { e.IsChecked = true; e.IsEnabled = false; };
        ui.GetMenu("Extensions").AddItem(command);

        // The Ruby validate call returns the state built from the handler's checked and enabled
        // values, and the test expects 8.
        Assert.Equal(8, (int)Host.Eval("UI.menu('Extensions').items.last.validate"));
    });

    [Fact]
    public void ContextMenuHandlersAddTheirItems() => Host.Run((_, _) =>
    {
        var ui = new UiFactory();
        // The handler runs when the host builds a context menu, and it adds a submenu holding one
        // item.
        ui.AddContextMenuHandler(menu => menu.AddSubmenu("Eltador").AddItem(ui.CreateCommand("Edit light")));

        Assert.Equal("Edit light", (string)Host.Eval("SketchupHost.context_menu.items.last.items.last.menu_text"));
    });

    [Fact]
    public void CommonObserversWaitUntilTheCommonPluginIsLoaded() => Host.Run((sketchup, _) =>
    {
        var observer = new CommonEvents();
        sketchup.AddObserver(observer);
        // Common does not exist yet, so this tick must not attach the observer.
        Host.Eval("SketchupHost.advance(1)");
        Assert.False(observer.Attached);

        // A minimal Common module that keeps its observers and calls onRenderInstancesUpdated with
        // model id 7 and plugin name Scatter.
        Host.Eval("module Common; @observers = []; def self.add_observer(o) = @observers << o; " +
                  "def self.notify(d) = @observers.each { |o| o.onRenderInstancesUpdated(7, 'Scatter', d) }; end");
        // The next tick finds the module and attaches the observer.
        Host.Eval("SketchupHost.advance(1)");
        Host.Eval("Common.notify(Sketchup.active_model.definitions.add('Tree'))");

        Assert.True(observer.Attached);
        Assert.Equal(("Scatter", 7, "Tree"), observer.Update);
    });

    private sealed class CommonEvents : ICommonObserver
    {
        public bool Attached { get; private set; }
        public (string, int, string)? Update { get; private set; }
        public void OnObserverAttached() => Attached = true;
        /// <summary>
        /// The tuple order is plugin name, model id, definition name.
        /// </summary>
        public void OnRenderInstancesUpdated(EntityId modelId, string pluginName, IComponentDefinition definition) =>
            Update = (pluginName, modelId.Value, definition.Name);
    }
}
