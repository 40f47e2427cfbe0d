namespace Eltador.ViewModels;

/// <summary>
/// The mode of the renderer's user interface: which side panel it shows. <see cref="Idle"/> shows
/// none; the window states Docked, Undocked and Deactivated are modes as well. The video mode is
/// also named <see cref="Main"/> (the video export runs in it) and <see cref="Visualization"/> (path
/// files open in it).
/// </summary>
public enum GuiMode
{
    Idle,
    Docked,
    Undocked,
    Deactivated,
    Bim,
    Collaboration,
    Video,
    ViewManager,
    AssetLibrary,
    SiteContext,
    BuildingPerformance,
    LightManagement,
    CustomSelection,
    Main = Video,
    Visualization = Video,
}
