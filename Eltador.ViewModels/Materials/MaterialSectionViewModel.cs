namespace Eltador.ViewModels.Materials;

/// <summary>A section of the material editor: its values tell the editor when one of them changes.</summary>
public abstract class MaterialSectionViewModel(Action onChanged) : ObservableObject
{
    protected Action OnChanged { get; } = onChanged;

    protected MaterialProperty<T> Property<T>(T value, T defaultValue) => new(value, defaultValue, OnChanged);

    protected MaterialProperty<T> Property<T>(T value) => new(value, value, OnChanged);
}
