namespace Eltador.Versioning.Adapter;

/// <summary>The product's own version and build date.</summary>
public partial interface IVersionReader
{
    string ReadTechnicalVersion();

    string ReadBuildDate();
}
