namespace Eltador.License.Utils;

public static class LicenseTimeout
{
    /// <summary>How long opening a session may take before it is given up.</summary>
    public static readonly TimeSpan Default = TimeSpan.FromSeconds(30);

    public static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(5);
}
