namespace Eltador.EltadorSettings;

/// <summary>A setting that holds one value of type <typeparamref name="T"/>.</summary>
public partial interface ISingleValueObject<T> : ISingleValueObject
{
    new T Value { get; set; }

    object? ISingleValueObject.Value => Value;
}
