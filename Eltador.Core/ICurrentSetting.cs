using System.ComponentModel;

namespace Eltador.EltadorSettings;

/// <summary>A setting a view edits, whatever its value type: its current value as an object.</summary>
public partial interface ICurrentSetting : INotifyPropertyChanged
{
    object? ActiveValue { get; }
}
