/*
 * Lists the model's saved views by asking the native model for the scene count, filling an array
 * of scene handles of that size, and wrapping each handle as a NativePage with no parent. A fresh
 * set of page objects is built on every call; observers are accepted and ignored, and adding,
 * erasing or selecting pages throws.
 */
using System.Runtime.InteropServices;
using Eltador.Sketchup.SketchupApi.Sketchup;

namespace Eltador.Sketchup.SketchupApi.NativeImpl;

public partial class NativePages(NativeSketchupModel model) : IPages
{
    private readonly NativeSketchupModel _model = model; // reference to avoid gc-issue

    public IModel Parent => _model;

    public IPage[] ToArray() => Array.ConvertAll(GetScenes(), x => new NativePage(_model, x, null));

    // We don't expect to be called when SketchUp is teared down (SketchupHost stops observing on teardown)
    public void AddObserver(IPagesObserver observer)
    {
    }

    public void RemoveObserver(IPagesObserver observer)
    {
    }

    public IPage AddPage(string name) => throw new NotSupportedException();

    public bool ErasePage(IPage page) => throw new NotSupportedException();

    public IPage SelectedPage
    {
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    private NativePage.SceneRef[] GetScenes()
    {
        ModelGetNumScenes(_model.Model, out var count);

        var scenes = new NativePage.SceneRef[count];
        // The buffer length passed is the count just read, so the native call fills at most that
        // many handles.
        ModelGetScenes(_model.Model, count, scenes, out _);

        return scenes;
    }

    #region ImportedMethods
    [LibraryImport("SketchUpAPI", EntryPoint = "SUModelGetNumScenes")]
    private static partial SUResult ModelGetNumScenes(NativeSketchupModel.ModelRef model, out long numScenes);

    [LibraryImport("SketchUpAPI", EntryPoint = "SUModelGetScenes")]
    private static partial SUResult ModelGetScenes(NativeSketchupModel.ModelRef model, long len,
        [Out] NativePage.SceneRef[] scenes, out long count);
    #endregion
}
