namespace Eltador.Cad;

public static class SiteContextCadEnvironmentExtensions
{
    /// <summary>Whether the host models its own site (terrain), which the site-context panel then lists beside the imported data.</summary>
    public static bool IsNativeSiteSupported(this ICadEnvironment cadEnvironment) =>
        cadEnvironment.HostCad is HostCad.Revit or HostCad.Archicad;
}
