namespace Eltador.EltadorSettings;

/// <summary>A setting value of type <typeparamref name="T"/> that a view edits through <see cref="ActiveValue"/>.</summary>
public partial interface ICurrentSingleSetting<T> : ICurrentSingleSetting
{
    T ActiveValue { get; set; }
}
