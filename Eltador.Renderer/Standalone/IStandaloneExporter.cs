namespace Eltador.Standalone;

/// <summary>Has the renderer export the scene as a standalone viewer into a new temporary folder.</summary>
public interface IStandaloneExporter
{
    /// <summary>The folder of the last export.</summary>
    string TargetTempDir { get; }

    void ExportScene(string name, StandaloneMode mode);
}
