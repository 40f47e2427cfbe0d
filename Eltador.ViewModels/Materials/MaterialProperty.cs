using Eltador.EltadorSettings;

namespace Eltador.ViewModels.Materials;

/// <summary>
/// One edited value of a material. The editors bind <see cref="ActiveValue"/> (or its other name
/// <see cref="Value"/>); each change is handed to the owner, which writes the material.
/// </summary>
public class MaterialProperty<T>(T value, T defaultValue, Action onChanged) : ObservableObject, ICurrentSingleSetting<T>
{
    private T _value = value;
    private bool _isOverridden;

    public T ActiveValue
    {
        get => _value;
        set
        {
            if (SetProperty(ref _value, value))
            {
                RaisePropertyChanged(nameof(Value));
                RaisePropertyChanged(nameof(CanSetToDefault));
                onChanged();
            }
        }
    }

    public T Value
    {
        get => ActiveValue;
        set => ActiveValue = value;
    }

    public bool HasValue => true;

    /// <summary>Whether another setting of the material decides this value now (it is then shown disabled).</summary>
    public bool IsOverridden
    {
        get => _isOverridden;
        set => SetProperty(ref _isOverridden, value);
    }

    public bool IsLocked => false;

    public bool CanSetToDefault => !EqualityComparer<T>.Default.Equals(_value, defaultValue);

    public bool SetToDefault()
    {
        ActiveValue = defaultValue;
        return true;
    }

    /// <summary>Sets the value read from the material without telling the owner.</summary>
    internal void Load(T value)
    {
        if (SetProperty(ref _value, value, nameof(ActiveValue)))
        {
            RaisePropertyChanged(nameof(Value));
            RaisePropertyChanged(nameof(CanSetToDefault));
        }
    }
}
