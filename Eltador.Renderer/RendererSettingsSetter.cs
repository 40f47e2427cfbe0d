namespace Eltador.Renderer;

/// <summary>Sets the renderer's own settings by name; the last value of each is kept for the renderer to read.</summary>
public partial class RendererSettingsSetter
{
    private readonly Dictionary<string, object?> _values = new();

    public event EventHandler<string>? SettingChanged;

    public void Set(string name, object? value)
    {
        lock (_values)
        {
            _values[name] = value;
        }
        SettingChanged?.Invoke(this, name);
    }

    public bool TryGet(string name, out object? value)
    {
        lock (_values)
        {
            return _values.TryGetValue(name, out value);
        }
    }
}
