namespace Eltador.EltadorSettings;

/// <summary>A setting's record; tells when the setting changes.</summary>
public interface ISetting<out T> : System.ComponentModel.INotifyPropertyChanged
{
    T Value { get; }
}
