namespace Eltador.Versioning.Adapter;

public partial interface IVersionReader
{
    /// <summary>The product's version (major.minor.build).</summary>
    Version ProductVersion { get; }
}
