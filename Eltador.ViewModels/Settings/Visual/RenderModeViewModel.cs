using Eltador.FeatureFlags;
using Eltador.ViewModels.Renderer;

namespace Eltador.ViewModels.Settings.Visual;

/// <summary>One entry of the render mode list; the page turns it off where the mode cannot be used.</summary>
public class RenderModeViewModel(RenderModes mode, string displayName, FeatureFlagState? featureFlag = null) : ObservableObject
{
    private bool _isEnabled = true;

    public RenderModes Mode { get; } = mode;

    public string DisplayName { get; } = displayName;

    /// <summary>The flag the mode depends on; none means always offered.</summary>
    public FeatureFlagState? FeatureFlag { get; } = featureFlag;

    public bool IsEnabled
    {
        get => _isEnabled;
        set => SetProperty(ref _isEnabled, value);
    }
}
