using System.Reflection;

namespace Eltador.Versioning.Adapter;

/// <summary>Reads the version and build date of the product's assembly.</summary>
public partial class VersionReader(Assembly productAssembly) : IVersionReader
{
    public string ReadTechnicalVersion()
    {
        var version = productAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
            ?? productAssembly.GetName().Version?.ToString(3) ?? "0.0.0";
        // The source revision the SDK appends after '+' is not part of the version.
        return version.Split('+')[0];
    }

    public string ReadBuildDate() =>
        File.GetLastWriteTimeUtc(productAssembly.Location).ToString("yyyy-MM-dd");
}
