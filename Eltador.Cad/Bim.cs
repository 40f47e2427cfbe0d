namespace Eltador.Cad.Bim;

/// <summary>A building element of the model.</summary>
public interface IBimElement
{
    /// <summary>The element's name as the model shows it.</summary>
    string Name { get; }

    /// <summary>The category the element belongs to (walls, doors, …); the tree groups by it.</summary>
    string Category { get; }

    /// <summary>The element's properties, each naming the group it is shown in.</summary>
    IReadOnlyList<BimPropertyValue> Properties { get; }
}

/// <summary>One property of a building element: its group, name, shown value and unit.</summary>
public record BimPropertyValue(string Group, string Name, string Value, string? Unit = null);
