namespace Eltador.EltadorSettings;

public partial interface ISettingsData
{
    ISetting<T> GetSetting<T>();

    /// <summary>The value of the setting <typeparamref name="TSetting"/> (its default when never set).</summary>
    TValue GetValue<TSetting, TValue>();

    void SetValue<TSetting, TValue>(TValue value);

    /// <summary>A view's handle on one setting: reads and writes it through this data.</summary>
    ICurrentSingleSetting<TValue> CreateProperty<TSetting, TValue>();

    event EventHandler<SettingChangedEventArgs>? SettingChanged;
}
