using Eltador.EltadorSettings;
using Eltador.Renderer;

namespace Eltador.ViewModels.Settings.Visual;

/// <summary>
/// Base of the visual settings pages' view models: each setting is a handle on the current settings
/// data, and every change of its value is passed on to the renderer.
/// </summary>
public abstract class VisualSettingsViewModelBase : ObservableObject
{
    private readonly RendererSettingsSetter _rendererSettingsSetter;

    protected VisualSettingsViewModelBase(ISettingsDataProvider settingsDataProvider, RendererSettingsSetter rendererSettingsSetter)
    {
        SettingsData = settingsDataProvider.CurrentSettingsData;
        _rendererSettingsSetter = rendererSettingsSetter;
    }

    protected ISettingsData SettingsData { get; }

    /// <summary>The setting's handle; its changes reach the renderer under <paramref name="rendererName"/> (the setting's name if not given).</summary>
    protected ICurrentSingleSetting<TValue> Create<TSetting, TValue>(string? rendererName = null)
    {
        var setting = SettingsData.CreateProperty<TSetting, TValue>();
        setting.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(ICurrentSingleSetting<TValue>.ActiveValue))
            {
                _rendererSettingsSetter.Set(rendererName ?? typeof(TSetting).Name, setting.ActiveValue);
            }
        };
        return setting;
    }

    protected void SetRendererValue(string name, object? value) => _rendererSettingsSetter.Set(name, value);
}
