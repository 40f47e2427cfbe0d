namespace Eltador.IO;

/// <summary>The resources lie in the Resources folder beside the product's assemblies.</summary>
public class SpecialPaths : ISpecialPaths
{
    public string ResourcesDirectory => Path.Combine(AppContext.BaseDirectory, "Resources");
}
