namespace Eltador.ViewModels.RendererAssetLibrary;

/// <summary>
/// Whether the custom asset editor program runs. The views name the running state Running, Loading
/// and Open and the stopped one NotRunning and Inactive: each pair is one value.
/// </summary>
public enum CustomAssetEditorState
{
    NotRunning,
    Running,
    Loading = Running,
    Open = Running,
    Inactive = NotRunning,
}
