using Eltador.FileSystem;
using Eltador.Renderer;
using Eltador.RendererApi;

namespace Eltador.Standalone;

/// <summary>Each export goes to a new folder under the application's temporary folder.</summary>
public class StandaloneExporter(IEltadorInstance instance, IApplicationDirectories directories, IFileSystemProvider fileSystem) : IStandaloneExporter
{
    public string TargetTempDir { get; private set; } = string.Empty;

    public void ExportScene(string name, StandaloneMode mode)
    {
        TargetTempDir = Path.Combine(directories.Temporary, "Standalone", Guid.NewGuid().ToString("N"));
        fileSystem.CreateDirectory(TargetTempDir);

        using IEltadorApiScope scope = instance.BeginApiScope();
        if (!instance.IsRunning || !scope.TryGetStandaloneApi(out IStandaloneApi api))
            throw new EltadorNotStartedException();
        EltadorResult result = api.ExportStandalone(TargetTempDir, name, mode == StandaloneMode.ExportToWeb);
        if (result != EltadorResult.Success)
            throw new EltadorRendererException(result, $"The standalone export of \"{name}\" failed ({result}).");
    }
}
