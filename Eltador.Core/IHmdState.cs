using System.ComponentModel;

namespace Eltador.Hmd;

/// <summary>Whether the renderer shows its picture in a headset (then keys and some settings are off).</summary>
public partial interface IHmdState : INotifyPropertyChanged
{
    bool IsEnabled { get; }
}
