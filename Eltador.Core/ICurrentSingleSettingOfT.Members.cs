namespace Eltador.EltadorSettings;

public partial interface ICurrentSingleSetting<T>
{
    /// <summary>
    /// The value kept for the setting; while locked, <see cref="ActiveValue"/> shows the locked value
    /// instead. A value that cannot be locked to another keeps just <see cref="ActiveValue"/>.
    /// </summary>
    T SerializedValue
    {
        get => ActiveValue;
        set => ActiveValue = value;
    }

    /// <summary>Locks the setting to <paramref name="lockedValue"/>, or unlocks it (its own value shows again).</summary>
    void SetLockedState(bool isLocked, T lockedValue)
    {
        if (isLocked)
        {
            throw new NotSupportedException($"{GetType().Name} cannot be locked to a value.");
        }
    }
}
