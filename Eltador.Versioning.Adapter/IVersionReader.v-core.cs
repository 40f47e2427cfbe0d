namespace Eltador.Versioning.Adapter;

public partial interface IVersionReader
{
    /// <summary>When the product was built (UTC).</summary>
    DateTime BuildTime { get; }

    /// <summary>The product's version as shown to the user (major.minor.build).</summary>
    string ReadProductVersion();
}
