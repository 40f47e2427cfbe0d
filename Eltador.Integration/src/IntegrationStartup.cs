namespace Eltador.Integration;

partial class IntegrationStartup
{
    /// <summary>
    /// Writes the diagnostic log without holding up the container's start.
    /// </summary>
    public void Start()
    {
        _ = LogDiagnosticAsync();
    }
}
