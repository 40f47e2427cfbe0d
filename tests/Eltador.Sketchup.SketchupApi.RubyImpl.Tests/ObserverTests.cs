/*
 * Checks that C# observers, tools and app observers registered through the API receive events
 * raised on the Ruby side, in order, and stop receiving them once removed. Each recording class
 * appends a short string per callback to its Events list, so a test can compare the whole sequence
 * in one assertion. Callbacks that a test does not check are left empty. The exception test shows
 * that an observer which throws does not stop the Ruby operation that notified it.
 */
using Eltador.Sketchup.SketchupApi.Sketchup;
using GlmSharp;

namespace Eltador.Sketchup.SketchupApi.RubyImpl.Tests;

public class ObserverTests
{
    /// <summary>
    /// Records entity events as "added &lt;type name&gt;", "modified &lt;id&gt;", "removed
    /// &lt;id&gt;" or "erased".
    /// </summary>
    private sealed class EntitiesEvents : IEntitiesObserver
    {
        public List<string> Events { get; } = [];
        public void OnElementAdded(IEntities entities, IEntity entity) => Events.Add($"added {entity.GetType().Name}");
        public void OnElementModified(IEntities entities, IEntity entity) => Events.Add($"modified {entity.Id}");
        public void OnElementRemoved(IEntities entities, EntityId entityId) => Events.Add($"removed {entityId}");
        public void OnEraseEntities(IEntities entities) => Events.Add("erased");
    }

    private sealed class ModelEvents : IModelObserver
    {
        public List<string> Events { get; } = [];
        public void OnActivePathChanged(IModel model) { }
        public void OnPreSaveModel(IModel model) { }
        public void OnPostSaveModel(IModel model) { }
        public void OnTransactionAbort(IModel model) => Events.Add("abort");
        public void OnTransactionCommit(IModel model) => Events.Add("commit");
        public void OnTransactionEmpty(IModel model) { }
        public void OnTransactionRedo(IModel model) { }
        public void OnTransactionStart(IModel model) => Events.Add("start");
        public void OnTransactionUndo(IModel model) { }
    }

    private sealed class ThrowingMaterialsObserver : IMaterialsObserver
    {
        public int Calls { get; private set; }
        /// <summary>
        /// Calls is raised before the throw, so it counts every invocation even though each one
        /// fails.
        /// </summary>
        public void OnMaterialAdd(IMaterial material) => throw new InvalidOperationException($"call {++Calls}");
        public void OnMaterialChange(IMaterial material) { }
        public void OnMaterialRemove(IMaterial material) { }
        public void OnMaterialUndoRedo(IMaterial material) { }
        public void OnMaterialSetCurrent(IMaterial material) { }
    }

    [Fact]
    public void AnEntitiesObserverHearsChangesMadeInRubyUntilRemoved() => Host.Run((_, model) =>
    {
        var observer = new EntitiesEvents();
        model.Entities.AddObserver(observer);
        // Forces a Ruby garbage collection right after registering, so the later events arrive
        // only if the registration survives it.
        Host.Eval("GC.start");

        // The returned Ruby value is kept so the edge's id can be read for the expected strings.
        var edge = Host.Eval("Sketchup.active_model.entities.add_line([0, 0, 0], [1, 0, 0])");
        // Hiding the edge produces the modified event and erasing it the removed event; the
        // expected list has no "erased" entry.
        Host.Eval("e = Sketchup.active_model.entities.to_a.first; e.hidden = true; Sketchup.active_model.entities.erase_entities(e)");
        model.Entities.RemoveObserver(observer);
        // This line is added after RemoveObserver, so it must not be recorded.
        Host.Eval("Sketchup.active_model.entities.add_line([0, 0, 0], [0, 1, 0])");

        var id = (int)Ruby.RubyApi.rb_funcallv(edge, "entityID");
        Assert.Equal(["added Edge", $"modified {id}", $"removed {id}"], observer.Events);
    });

    [Fact]
    public void TheModelObserverHearsOperations() => Host.Run((_, model) =>
    {
        var observer = new ModelEvents();
        model.AddObserver(observer);

        Assert.True(model.StartOperation("Place light", transparent: false));
        Assert.True(model.CommitOperation());
        model.StartOperation("Cancelled", transparent: true);
        // The first abort ends the open operation and is heard by the observer. The second finds
        // no open operation, returns false and raises no event.
        Assert.True(model.AbortOperation());
        Assert.False(model.AbortOperation());

        Assert.Equal(["start", "commit", "start", "abort"], observer.Events);
    });

    [Fact]
    public void AnExceptionInAnObserverStaysOnTheManagedSide() => Host.Run((_, model) =>
    {
        var observer = new ThrowingMaterialsObserver();
        model.Materials.AddObserver(observer);

        model.Materials.Add("One");
        model.Materials.Add("Two");

        // Each exception was reported to the Ruby console and Ruby went on.
        Assert.Equal(2, observer.Calls);
        // Both adds still went through despite the exceptions.
        Assert.Equal(2, model.Materials.GetAllMaterials().Length);
    });

    [Fact]
    public void AToolIsActivatedAndGetsTheHostsMouseEvents() => Host.Run((_, model) =>
    {
        var tool = new RecordingTool();
        // Selecting the tool calls its Activate method.
        model.SelectTool(tool);
        // Calls the Ruby-side tool callbacks directly, as the host would. onLButtonDown and
        // onLButtonUp reach OnLeftButtonDown and OnLeftButtonUp, while getExtents is answered
        // without being recorded.
        Host.Eval("t = Sketchup.active_model.tools.active_tool; v = Sketchup.active_model.active_view; " +
                  "t.onLButtonDown(0, 400, 300, v); t.onLButtonUp(0, 400, 300, v); t.getExtents");

        Assert.Equal(["activate", "down 400,300", "up 400,300"], tool.Events);
    });

    private sealed class RecordingTool : ITool
    {
        public List<string> Events { get; } = [];
        public void Activate() => Events.Add("activate");
        public void Deactivate(IView view) => Events.Add("deactivate");
        public void Suspend(IView view) { }
        public void Resume(IView view) { }
        public Tuple<dvec3, dvec3> GetExtents() => new(dvec3.Zero, dvec3.Ones);
        public void Draw(IView view) { }
        public void OnKeyDown(Keys key, int repeat, int flags, IView view) { }
        public void OnKeyUp(Keys key, int repeat, int flags, IView view) { }
        public void OnLeftButtonDown(int flags, int x, int y, IView view) => Events.Add($"down {x},{y}");
        public void OnLeftButtonUp(int flags, int x, int y, IView view) => Events.Add($"up {x},{y}");
        public void OnMouseMove(int flags, int x, int y, IView view) { }
    }
}

public class ApplicationObserverTests
{
    /// <summary>
    /// One object is registered twice, once per observer interface, so both kinds of event land in
    /// the same list.
    /// </summary>
    private sealed class AppEvents : IAppObserver, IFrameChangeObserver
    {
        public List<string> Events { get; } = [];
        public void OnActivateModel(IModel model) => Events.Add("activate");
        public void OnNewModel(IModel? model) => Events.Add($"new {model is not null}");
        public void OnOpenModel(IModel? model) => Events.Add($"open {model!.Title}");
        public void OnQuit() => Events.Add("quit");
        public void OnFrameChange(IPage toPage, double percentDone) => Events.Add($"frame {toPage.Name} {percentDone}");
    }

    [Fact]
    public void AppAndSceneTransitionObserversHearTheHost() => Host.Run((sketchup, model) =>
    {
        var observer = new AppEvents();
        sketchup.AddObserver((IAppObserver)observer);
        // The frame-change registration returns an id, which is used later to remove just that
        // registration.
        var id = sketchup.AddObserver((IFrameChangeObserver)observer);
        Host.Eval("SketchupHost.advance(0)"); // the start-up model is reported on the host's event loop
        var path = Path.Combine(Path.GetTempPath(), $"house-{Guid.NewGuid():N}.skp");
        // An empty file, which OpenFile still accepts.
        File.WriteAllText(path, "");

        var page = model.Pages.AddPage("Garden");
        // Selecting the page plays a transition, reported at 0 and at 1 done.
        model.Pages.SelectedPage = page;
        sketchup.RemoveObserver(id);
        // The page is selected again after the frame observer is removed, so no further frame
        // events arrive. The app observer stays registered and hears the open.
        model.Pages.SelectedPage = page;
        Assert.True(sketchup.OpenFile(path));

        // The open event reports the title, which is taken from the file name without its
        // extension.
        Assert.Equal(["new True", "frame Garden 0", "frame Garden 1", $"open {Path.GetFileNameWithoutExtension(path)}"], observer.Events);
        Assert.Equal(Path.GetFileNameWithoutExtension(path), sketchup.ActiveModel!.Title);
        File.Delete(path);
    });
}
