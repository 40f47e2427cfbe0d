using System.ComponentModel;
using Eltador.EltadorSettings;

namespace Eltador.ViewModels.GeneralSettings;

/// <summary>
/// One general setting as the settings tabs show it: its value (also as <see cref="ActiveValue"/>),
/// whether it is locked, and whether it was changed since the start in a way that needs a restart.
/// </summary>
public partial class GeneralSetting<TValue> : ICurrentSingleSetting<TValue>
{
    private readonly ICurrentSingleSetting<TValue> _setting;
    private readonly bool _needsRestart;
    private readonly TValue _valueAtStart;

    public GeneralSetting(ICurrentSingleSetting<TValue> setting, bool needsRestart = false)
    {
        _setting = setting;
        _needsRestart = needsRestart;
        _valueAtStart = setting.ActiveValue;
        setting.PropertyChanged += (_, e) =>
        {
            PropertyChanged?.Invoke(this, e);
            if (e.PropertyName == nameof(ActiveValue))
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRestartRequired)));
            }
        };
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public TValue ActiveValue
    {
        get => _setting.ActiveValue;
        set => _setting.ActiveValue = value;
    }

    public TValue Value
    {
        get => ActiveValue;
        set => ActiveValue = value;
    }

    public bool IsLocked => _setting.IsLocked;

    public bool CanSetToDefault => _setting.CanSetToDefault;

    public bool IsRestartRequired => _needsRestart && !EqualityComparer<TValue>.Default.Equals(_valueAtStart, ActiveValue);

    public bool SetToDefault() => _setting.SetToDefault();
}
