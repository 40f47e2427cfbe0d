namespace Eltador.EltadorSettings;

/// <summary>A setting the renderer applies to a scene (every single-value setting is one).</summary>
public interface IRendererSetting
{
}
