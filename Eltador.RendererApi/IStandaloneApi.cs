namespace Eltador.RendererApi;

/// <summary>The renderer's standalone export: writes the current scene as a standalone viewer into a folder.</summary>
public interface IStandaloneApi
{
    EltadorResult ExportStandalone(string targetDirectory, string name, bool forWeb);
}
