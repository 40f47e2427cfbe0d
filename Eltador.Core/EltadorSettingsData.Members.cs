using System.Text.Json.Nodes;
using System.ComponentModel;

namespace Eltador.EltadorSettings;

public partial class EltadorSettingsData
{
    /// <summary>Settings read from a JSON object of setting names and values (a preset's stored form).</summary>
    public static EltadorSettingsData FromJson(string json)
    {
        var data = new EltadorSettingsData();
        foreach (var (name, node) in JsonNode.Parse(json) as JsonObject ?? [])
        {
            data._values[name] = node?.DeepClone();
        }
        return data;
    }

    /// <summary>The setting's record when this set stores a value for it; false when it would read the default.</summary>
    public bool TryGetValue<TSetting>(out TSetting setting)
    {
        bool stored;
        lock (_values)
        {
            stored = _values.ContainsKey(typeof(TSetting).Name);
        }
        setting = stored ? (TSetting)ReadRecord(typeof(TSetting)) : default!;
        return stored;
    }

    /// <summary>Takes every value <paramref name="other"/> stores, each one telling its change.</summary>
    public void Apply(EltadorSettingsData other)
    {
        Dictionary<string, JsonNode?> values;
        lock (other._values)
        {
            values = other._values.ToDictionary(v => v.Key, v => v.Value?.DeepClone());
        }
        var changed = new List<string>();
        lock (_values)
        {
            foreach (var (name, node) in values)
            {
                if (!_values.TryGetValue(name, out var old) || !JsonNode.DeepEquals(old, node))
                {
                    _values[name] = node;
                    changed.Add(name);
                }
            }
        }
        foreach (var name in changed)
        {
            if (typeof(Setting).GetNestedType(name) is { } settingType)
            {
                SettingChanged?.Invoke(this, new SettingChangedEventArgs(settingType));
            }
        }
    }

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
