using System.ComponentModel;
using System.Text.Json.Nodes;

namespace Eltador.EltadorSettings;

public partial class EltadorSettingsData
{
    /// <summary>The values of the given settings (stored or default) as a JSON object of setting names and values.</summary>
    public string ToJson(IEnumerable<Type> settingTypes, bool defaults = false)
    {
        var root = new JsonObject();
        foreach (var type in settingTypes)
        {
            var valueType = SingleValueConstructor(type).GetParameters()[0].ParameterType;
            var value = defaults ? GetDefault(type, valueType) : ReadValue(type, valueType);
            root[type.Name] = System.Text.Json.JsonSerializer.SerializeToNode(value, valueType);
        }
        return root.ToJsonString();
    }

    /// <summary>A setting's record that tells when the setting changes (read afresh each time).</summary>
    private sealed class LiveSetting<T> : ISetting<T>, INotifyPropertyChanged, IWeakSubscriptionLifetime
    {
        private readonly EltadorSettingsData _data;

        public LiveSetting(EltadorSettingsData data)
        {
            _data = data;
            data.SettingChanged += WeakEventHandler.Build<SettingChangedEventArgs>(OnSettingChanged, this, h => data.SettingChanged -= h);
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public T Value => (T)_data.ReadRecord(typeof(T));

        private void OnSettingChanged(object? sender, SettingChangedEventArgs e)
        {
            if (e.SettingType == typeof(T))
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }
    }
}
