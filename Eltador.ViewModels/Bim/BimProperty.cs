namespace Eltador.ViewModels.Bim;

/// <summary>A property row of the element detail page; the tool tip shows values too long for the row.</summary>
public record BimProperty(string Name, string DisplayValue, string? Unit)
{
    public string? ToolTip => DisplayValue.Length > 24 ? DisplayValue : null;
}
