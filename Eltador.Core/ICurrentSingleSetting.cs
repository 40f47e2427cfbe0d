using System.ComponentModel;

namespace Eltador.EltadorSettings;

/// <summary>One setting value as shown in a settings view: it can be locked and set back to its default.</summary>
public partial interface ICurrentSingleSetting : INotifyPropertyChanged
{
    bool CanSetToDefault { get; }
    bool IsLocked { get; }

    /// <summary>Sets the value back to its default; false if the setting is locked.</summary>
    bool SetToDefault();
}
