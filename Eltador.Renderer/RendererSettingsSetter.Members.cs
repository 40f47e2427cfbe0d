using Eltador.EltadorSettings;

namespace Eltador.Renderer;

public partial class RendererSettingsSetter
{
    /// <summary>Sets the renderer's setting to the value of a stored setting.</summary>
    public void SetFromSetting(string name, ISingleValueObject setting) => Set(name, setting.Value);
}
