/*
 * Wraps ten boolean rendering settings in GeneralSetting objects. Two of them, Rtx and Dlss,
 * report a needed restart when their value differs from the one held at construction. Change
 * events from those two and from the sun-shadow setting become change notifications for the
 * derived properties. Hardware ray tracing support is read once, when the object is built, from
 * the running renderer's active graphics card.
 */
using System.ComponentModel;
using Eltador.EltadorSettings;
using Eltador.RendererApi;

namespace Eltador.ViewModels.GeneralSettings;

/// <summary>
/// The rendering tab: hardware ray tracing (RTX, DLSS, ray-traced shadows and lights) where the
/// renderer's graphics card supports it, and the image quality options. RTX and DLSS take effect after
/// a restart.
/// </summary>
public partial class RenderingSettingsViewModel : ObservableObject
{
    public RenderingSettingsViewModel(ISettingsDataProvider settingsDataProvider, IEltadorInstance eltadorInstance)
    {
        var data = settingsDataProvider.CurrentSettingsData;
        Rtx = new GeneralSetting<bool>(data.CreateProperty<Setting.Rtx, bool>(), needsRestart: true);
        Dlss = new GeneralSetting<bool>(data.CreateProperty<Setting.Dlss, bool>(), needsRestart: true);
        RayTracedSunShadows = new GeneralSetting<bool>(data.CreateProperty<Setting.RayTracedSunShadows, bool>());
        RayTracedLights = new GeneralSetting<bool>(data.CreateProperty<Setting.RayTracedLights, bool>());
        NvidiaShadowDenoiser = new GeneralSetting<bool>(data.CreateProperty<Setting.NvidiaShadowDenoiser, bool>());
        SwrtRayTracedSunShadowsWalkthrough = new GeneralSetting<bool>(data.CreateProperty<Setting.SwrtRayTracedSunShadowsWalkthrough, bool>());
        AutoResolution = new GeneralSetting<bool>(data.CreateProperty<Setting.AutoResolution, bool>());
        AutoUpsampling = new GeneralSetting<bool>(data.CreateProperty<Setting.AutoUpsampling, bool>());
        Grass = new GeneralSetting<bool>(data.CreateProperty<Setting.Grass, bool>());
        RestMode = new GeneralSetting<bool>(data.CreateProperty<Setting.RestMode, bool>());
        Rtx.PropertyChanged += OnRestartSettingChanged;
        Dlss.PropertyChanged += OnRestartSettingChanged;
        // Ray-traced lights depend on sun shadows, so their availability is re-announced on any
        // change of that setting.
        RayTracedSunShadows.PropertyChanged += (_, _) => RaisePropertyChanged(nameof(IsRayTracedLightsAvailable));

        // Fixed for the object's life; a renderer started later is not seen until a new view model
        // is made.
        IsHardwareRayTracingSupported = ReadGpuSupportsRayTracing(eltadorInstance);
    }

    public GeneralSetting<bool> Rtx { get; }
    public GeneralSetting<bool> Dlss { get; }
    public GeneralSetting<bool> RayTracedSunShadows { get; }
    public GeneralSetting<bool> RayTracedLights { get; }
    public GeneralSetting<bool> NvidiaShadowDenoiser { get; }
    public GeneralSetting<bool> SwrtRayTracedSunShadowsWalkthrough { get; }
    public GeneralSetting<bool> AutoResolution { get; }
    public GeneralSetting<bool> AutoUpsampling { get; }
    public GeneralSetting<bool> Grass { get; }
    public GeneralSetting<bool> RestMode { get; }

    public bool IsRtxRestartRequired => Rtx.IsRestartRequired;
    public bool IsDlssRestartRequired => Dlss.IsRestartRequired;

    /// <summary>Whether the renderer's graphics card does hardware ray tracing (an NVIDIA RTX card).</summary>
    public bool IsHardwareRayTracingSupported { get; }

    public bool IsRayTracedSunShadowsSupported => IsHardwareRayTracingSupported;
    public bool IsRayTracedLightsSupported => IsHardwareRayTracingSupported;

    /// <summary>Ray-traced lights build on ray-traced sun shadows.</summary>
    public bool IsRayTracedLightsAvailable => IsHardwareRayTracingSupported && RayTracedSunShadows.ActiveValue;

    /// <summary>The resolution is fixed while the automatic resolution is off.</summary>
    public bool? IsResolutionFixed => !AutoResolution.ActiveValue;

    /// <summary>
    /// Raised for any property change of either setting, so both flags are refreshed even when only
    /// one of them changed.
    /// </summary>
    private void OnRestartSettingChanged(object? sender, PropertyChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(IsRtxRestartRequired));
        RaisePropertyChanged(nameof(IsDlssRestartRequired));
    }

    private static bool ReadGpuSupportsRayTracing(IEltadorInstance eltadorInstance)
    {
        // Without a running renderer there is nothing to ask, so support is reported as absent.
        if (!eltadorInstance.IsRunning)
        {
            return false;
        }
        // The API scope is disposed when the method returns.
        using var scope = eltadorInstance.BeginApiScope();
        // The GPU list is read only on Success. The index check rejects an active index past the
        // list, so active 1 with a single GPU gives false. The model match ignores case, so any
        // model name containing rtx counts.
        return scope.GetHardwareApi().GetGpuInformation(out var gpus, out var active) == EltadorResult.Success
               && active < gpus.Length && gpus[active].Model.Contains("RTX", StringComparison.OrdinalIgnoreCase);
    }
}
