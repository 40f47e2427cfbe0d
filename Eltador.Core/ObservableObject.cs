using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Eltador;

/// <summary>Base of bindable objects: raises PropertyChanged when a property is set to a new value.</summary>
public abstract class ObservableObject : INotifyPropertyChanged, IWeakSubscriptionLifetime
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>Sets the field and tells the change; returns false when the value was already set.</summary>
    protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }
        field = value;
        RaisePropertyChanged(propertyName);
        return true;
    }
}
