using Eltador.EltadorSettings;

namespace Eltador.ViewModels.CustomObjects;

/// <summary>
/// One edited value of a custom object (a light's intensity, a sound's volume): the edit controls
/// bind its <see cref="ActiveValue"/>, and each change is handed to the owner to write.
/// </summary>
public class CustomObjectProperty<T>(T value, T defaultValue, Action onChanged) : ObservableObject, ICurrentSingleSetting<T>
{
    private T _activeValue = value;

    public T ActiveValue
    {
        get => _activeValue;
        set
        {
            if (SetProperty(ref _activeValue, value))
            {
                RaisePropertyChanged(nameof(CanSetToDefault));
                onChanged();
            }
        }
    }

    public bool CanSetToDefault => !EqualityComparer<T>.Default.Equals(_activeValue, defaultValue);

    public bool IsLocked => false;

    public bool SetToDefault()
    {
        ActiveValue = defaultValue;
        return true;
    }
}
