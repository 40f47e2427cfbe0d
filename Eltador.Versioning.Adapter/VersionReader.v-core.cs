namespace Eltador.Versioning.Adapter;

public partial class VersionReader
{
    public DateTime BuildTime => File.GetLastWriteTimeUtc(productAssembly.Location);

    public string ReadProductVersion() => ReadTechnicalVersion().Split('-')[0];
}
