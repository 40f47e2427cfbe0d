namespace Eltador.ViewModels;

/// <summary>
/// The mode of the renderer's user interface: which side panel it shows. <see cref="Idle"/> shows
/// none; the window states Docked, Undocked and Deactivated are modes as well.
/// </summary>
public enum GuiMode
{
    Idle,
    Main,
    Visualization,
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
}
