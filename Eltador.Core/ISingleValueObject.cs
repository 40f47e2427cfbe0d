namespace Eltador.EltadorSettings;

/// <summary>A setting that holds one value.</summary>
public partial interface ISingleValueObject
{
    object? Value { get; }
}
