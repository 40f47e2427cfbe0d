using Eltador.Cad.Materials;

namespace Eltador.ViewModels.Materials;

/// <summary>An entry of the material-type list.</summary>
public class MaterialTypeViewModel(MaterialType type)
{
    /// <summary>The general-purpose type, always first in the list.</summary>
    public static MaterialTypeViewModel GenericTypeViewModel { get; } = new(MaterialType.Default);

    public MaterialType Type { get; } = type;

    public override string ToString() => Type.ToString();
}
