namespace Eltador.Versioning.Adapter;

/// <summary>The product's own version and build date.</summary>
public partial interface IVersionReader
{
    string ReadTechnicalVersion();

    string ReadBuildDate();

    /// <summary>The product version users see (major.minor).</summary>
    string ReadProductVersion();

    /// <summary>When the product's assembly was built (UTC).</summary>
    DateTime BuildTime { get; }
}
