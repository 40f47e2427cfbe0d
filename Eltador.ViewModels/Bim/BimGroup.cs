namespace Eltador.ViewModels.Bim;

/// <summary>A property group of the element detail page.</summary>
public record BimGroup(string Name, IReadOnlyList<BimProperty> Properties);
