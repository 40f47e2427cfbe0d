/*
 * Keeps each setting's value as a JSON node, keyed by the simple name of its record type, under a
 * lock on the dictionary. A read deserializes the stored node into the value type. When nothing is
 * stored, the read takes the default from the record's one-parameter constructor through
 * reflection. SetValue and Reset raise SettingChanged only when the stored node actually changes,
 * and only after the lock is released. Load replaces all values without raising any event.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Eltador.EltadorSettings;

/// <summary>
/// The settings values, keyed by the setting's record type in <see cref="Setting"/>. A setting never
/// set has the default its record's constructor gives. Values are kept as JSON, so the whole set
/// reads from and writes to one plain settings file.
/// </summary>
public partial class EltadorSettingsData : ISettingsData
{
    /// <summary>
    /// Keys are Type.Name without the namespace, so two record types with the same simple name
    /// share one entry.
    /// </summary>
    private readonly Dictionary<string, JsonNode?> _values = new();

    public event EventHandler<SettingChangedEventArgs>? SettingChanged;

    /// <summary>
    /// Each call makes a new LiveSetting, which reads the value afresh on every access.
    /// </summary>
    public ISetting<T> GetSetting<T>() => new LiveSetting<T>(this);

    public TValue GetValue<TSetting, TValue>() => (TValue)ReadValue(typeof(TSetting), typeof(TValue))!;

    public void SetValue<TSetting, TValue>(TValue value)
    {
        var node = JsonSerializer.SerializeToNode(value);
        lock (_values)
        {
            // Comparing nodes with DeepEquals keeps a repeated write of the same value silent.
            if (_values.TryGetValue(typeof(TSetting).Name, out var old) && JsonNode.DeepEquals(old, node))
            {
                return;
            }
            _values[typeof(TSetting).Name] = node;
        }
        // The event is raised after the lock is released, so handlers never run while it is held.
        SettingChanged?.Invoke(this, new SettingChangedEventArgs(typeof(TSetting)));
    }

    public ICurrentSingleSetting<TValue> CreateProperty<TSetting, TValue>() => new SettingProperty<TSetting, TValue>(this);

    /// <summary>The value the setting's record gives when nothing was stored.</summary>
    public static TValue GetDefault<TSetting, TValue>() => (TValue)GetDefault(typeof(TSetting), typeof(TValue))!;

    /// <summary>Drops the stored value, so the setting reads its default again.</summary>
    public void Reset<TSetting>()
    {
        lock (_values)
        {
            // Resetting a setting that stores nothing raises no event.
            if (!_values.Remove(typeof(TSetting).Name))
            {
                return;
            }
        }
        SettingChanged?.Invoke(this, new SettingChangedEventArgs(typeof(TSetting)));
    }

    public void Load(string path)
    {
        // A missing file leaves the current values as they are.
        if (!File.Exists(path))
        {
            return;
        }
        // Invalid JSON throws here before anything is cleared; valid JSON whose root is not an
        // object gives null, which clears all values and loads none.
        var root = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
        lock (_values)
        {
            // No SettingChanged is raised for values replaced by loading.
            _values.Clear();
            foreach (var (name, node) in root ?? [])
            {
                _values[name] = node?.DeepClone();
            }
        }
    }

    public void Save(string path)
    {
        var root = new JsonObject();
        lock (_values)
        {
            foreach (var (name, node) in _values)
            {
                // Each node is cloned because a JsonNode can belong to only one parent, and the
                // stored node already has one.
                root[name] = node?.DeepClone();
            }
        }
        // GetFullPath makes a bare file name yield its folder; otherwise GetDirectoryName would
        // return an empty string and CreateDirectory would throw.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllText(path, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
    }

    private object? ReadValue(Type settingType, Type valueType)
    {
        JsonNode? node;
        bool stored;
        lock (_values)
        {
            stored = _values.TryGetValue(settingType.Name, out node);
        }
        return stored ? node.Deserialize(valueType) : GetDefault(settingType, valueType);
    }

    private object ReadRecord(Type settingType)
    {
        var constructor = SingleValueConstructor(settingType);
        var valueType = constructor.GetParameters()[0].ParameterType;
        // The record is rebuilt by passing the current value, stored or default, to its
        // one-parameter constructor.
        return constructor.Invoke([ReadValue(settingType, valueType)]);
    }

    private static object? GetDefault(Type settingType, Type valueType)
    {
        var parameter = SingleValueConstructor(settingType).GetParameters()[0];
        if (parameter.HasDefaultValue && parameter.DefaultValue is not null)
        {
            // ToObject turns the default into the enum type, whether reflection reports it as the
            // enum or as its underlying number.
            return valueType.IsEnum ? Enum.ToObject(valueType, parameter.DefaultValue) : parameter.DefaultValue;
        }
        // Without a declared default, a value type gets its zero value and a reference type gets
        // null.
        return valueType.IsValueType ? Activator.CreateInstance(valueType) : null;
    }

    /// <summary>
    /// A record type with no one-parameter constructor makes First throw.
    /// </summary>
    private static ConstructorInfo SingleValueConstructor(Type settingType) =>
        settingType.GetConstructors().First(c => c.GetParameters().Length == 1);

}
