namespace Eltador.ViewModels.Settings.RendererWindow;

/// <summary>Whether the renderer plays the scene's sound sources: its sound output is on Windows only.</summary>
public class AuralizationLogic
{
    public bool IsAuralizationSupported => OperatingSystem.IsWindows();
}
