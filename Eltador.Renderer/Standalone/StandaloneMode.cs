namespace Eltador.Standalone;

/// <summary>What the standalone export is made for.</summary>
public enum StandaloneMode
{
    /// <summary>A web viewer package, to be uploaded.</summary>
    ExportToWeb,
}
