/*
 * Passes the serialized value and the locked state straight through to the wrapped setting.
 */
namespace Eltador.ViewModels.GeneralSettings;

public partial class GeneralSetting<TValue>
{
    public TValue SerializedValue
    {
        get => _setting.SerializedValue;
        set => _setting.SerializedValue = value;
    }

    public void SetLockedState(bool isLocked, TValue lockedValue) => _setting.SetLockedState(isLocked, lockedValue);
}
