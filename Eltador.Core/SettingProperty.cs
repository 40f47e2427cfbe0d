/*
 * Wraps one setting of an EltadorSettingsData for binding. ActiveValue reads and writes the store,
 * and a lock freezes it to the value given to SetLockedState. Store changes for TSetting are
 * passed on as PropertyChanged. The store's SettingChanged is subscribed through
 * WeakEventHandler.Build, with this object as the lifetime and a callback that removes the
 * handler.
 */
using System.ComponentModel;

namespace Eltador.EltadorSettings;

/// <summary>
/// A view's handle on the setting <typeparamref name="TSetting"/>: reads and writes its value in the
/// settings data and tells when it changes there.
/// </summary>
public partial class SettingProperty<TSetting, TValue> : ICurrentSingleSetting<TValue>, ICurrentSetting, IWeakSubscriptionLifetime
{
    private readonly EltadorSettingsData _settingsData;
    private bool _isLocked;

    public SettingProperty(EltadorSettingsData settingsData)
    {
        _settingsData = settingsData;
        settingsData.SettingChanged += WeakEventHandler.Build<SettingChangedEventArgs>(OnSettingChanged, this,
            h => settingsData.SettingChanged -= h);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public TValue ActiveValue
    {
        // The locked value is used only once SetLockedState has supplied one; setting IsLocked
        // alone leaves reads on the stored value.
        get => _isLocked && _hasLockedValue ? _lockedValue : _settingsData.GetValue<TSetting, TValue>();
        set
        {
            // Writes made while locked are dropped without notice.
            if (!_isLocked)
            {
                _settingsData.SetValue<TSetting, TValue>(value);
            }
        }
    }

    object? ICurrentSetting.ActiveValue => ActiveValue;

    public bool IsLocked
    {
        get => _isLocked;
        set
        {
            _isLocked = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsLocked)));
        }
    }

    /// <summary>
    /// This is false whenever the setting is locked, whatever the values are.
    /// </summary>
    public bool CanSetToDefault =>
        !_isLocked && !EqualityComparer<TValue>.Default.Equals(ActiveValue, EltadorSettingsData.GetDefault<TSetting, TValue>());

    public bool SetToDefault()
    {
        if (_isLocked)
        {
            return false;
        }
        _settingsData.Reset<TSetting>();
        return true;
    }

    private void OnSettingChanged(object? sender, SettingChangedEventArgs e)
    {
        // SettingChanged carries the record type that changed, so only changes to this TSetting
        // are passed on, as both ActiveValue and CanSetToDefault.
        if (e.SettingType == typeof(TSetting))
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ActiveValue)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanSetToDefault)));
        }
    }
}
