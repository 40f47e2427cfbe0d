/*
 * Adds the raw stored value and a locked-value override to SettingProperty.
 */
namespace Eltador.EltadorSettings;

public partial class SettingProperty<TSetting, TValue>
{
    private TValue _lockedValue = default!;
    private bool _hasLockedValue;

    public TValue SerializedValue
    {
        get => _settingsData.GetValue<TSetting, TValue>();
        set => _settingsData.SetValue<TSetting, TValue>(value);
    }

    /// <summary>
    /// Stores the value ActiveValue returns while locked, then sets IsLocked, which raises its own
    /// change, and finally announces ActiveValue.
    /// </summary>
    public void SetLockedState(bool isLocked, TValue lockedValue)
    {
        _lockedValue = lockedValue;
        _hasLockedValue = true;
        IsLocked = isLocked;
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ActiveValue)));
    }
}
