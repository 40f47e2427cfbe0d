/*
 * Keeps a setting's value, default and lock state in memory. Setters compare before they change
 * anything, and they hand the resulting notifications to the owner as an action instead of raising
 * them directly. While the setting is locked, ActiveValue reads the locked value, writes through
 * ActiveValue are ignored, and SetToDefault returns false.
 */
using System.ComponentModel;

namespace Eltador.EltadorSettings;

/// <summary>
/// A setting value held by its owner (a dialog's own choice), not in the settings data: it starts
/// from, and goes back to, the default it is made with. Each change runs through the owner's
/// <see cref="ISettingsOwner.QueueTriggers"/>, which raises the change notifications.
/// </summary>
public partial class StandardSetting<T> : ICurrentSingleSetting<T>, ICurrentSetting
{
    private readonly ISettingsOwner _owner;
    private readonly T _defaultValue;
    private T _serializedValue;
    private T _lockedValue = default!;
    private bool _isLocked;

    public StandardSetting(ISettingsOwner owner, T defaultValue)
    {
        _owner = owner;
        _defaultValue = defaultValue;
        _serializedValue = defaultValue;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public T ActiveValue
    {
        // Here a lock always overrides, because SetLockedState sets the locked value together with
        // the flag.
        get => _isLocked ? _lockedValue : _serializedValue;
        set
        {
            if (!_isLocked)
            {
                SerializedValue = value;
            }
        }
    }

    object? ICurrentSetting.ActiveValue => ActiveValue;

    public T SerializedValue
    {
        get => _serializedValue;
        set
        {
            // Equal values return early, so repeated writes queue no triggers.
            if (EqualityComparer<T>.Default.Equals(_serializedValue, value))
            {
                return;
            }
            _serializedValue = value;
            // The notification for all three properties is passed to the owner's QueueTriggers
            // instead of being raised here.
            _owner.QueueTriggers(() => RaiseChanged(nameof(SerializedValue), nameof(ActiveValue), nameof(CanSetToDefault)));
        }
    }

    public bool IsLocked => _isLocked;

    public bool CanSetToDefault => !_isLocked && !EqualityComparer<T>.Default.Equals(_serializedValue, _defaultValue);

    public bool SetToDefault()
    {
        if (_isLocked)
        {
            return false;
        }
        SerializedValue = _defaultValue;
        return true;
    }

    public void SetLockedState(bool isLocked, T lockedValue)
    {
        // A change counts when the lock flips, or when the locked value differs while locked. For
        // example, going from unlocked to unlocked with a new value queues nothing, yet that value
        // is still stored.
        var changed = _isLocked != isLocked || (isLocked && !EqualityComparer<T>.Default.Equals(_lockedValue, lockedValue));
        _isLocked = isLocked;
        _lockedValue = lockedValue;
        if (changed)
        {
            _owner.QueueTriggers(() => RaiseChanged(nameof(IsLocked), nameof(ActiveValue), nameof(CanSetToDefault)));
        }
    }

    private void RaiseChanged(params string[] names)
    {
        foreach (var name in names)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
