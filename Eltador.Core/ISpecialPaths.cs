namespace Eltador.IO;

public interface ISpecialPaths
{
    /// <summary>The folder of the product's resource files (icons).</summary>
    string ResourcesDirectory { get; }
}
