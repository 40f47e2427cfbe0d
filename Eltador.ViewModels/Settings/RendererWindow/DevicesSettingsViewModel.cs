using System.ComponentModel;
using Eltador.EltadorSettings;
using Eltador.Hmd;

namespace Eltador.ViewModels.Settings.RendererWindow;

/// <summary>The 3D-TV stereo output; it cannot be chosen while a headset is on.</summary>
public class DevicesSettingsViewModel : ObservableObject
{
    private readonly IHmdState _hmdState;

    public DevicesSettingsViewModel(ISettingsDataProvider settingsDataProvider, IHmdState hmdState)
    {
        _hmdState = hmdState;
        StereoMode = settingsDataProvider.CurrentSettingsData.CreateProperty<Setting.StereoMode, BasicTypes.StereoMode>();
        PropertyChangedWeakEventManager.AddHandler(hmdState, OnHmdStateChanged, this, nameof(IHmdState.IsEnabled));
    }

    public ICurrentSingleSetting<BasicTypes.StereoMode> StereoMode { get; }

    public bool IsStereoModeEnabled => !_hmdState.IsEnabled;

    /// <summary>Why the stereo output cannot be chosen, null when it can.</summary>
    public string? ErrorMessage => IsStereoModeEnabled ? null : Localization.RendererWindowSettings.Devices_3DTV_Stereo_HmdActive;

    private void OnHmdStateChanged(object? sender, PropertyChangedEventArgs e)
    {
        RaisePropertyChanged(nameof(IsStereoModeEnabled));
        RaisePropertyChanged(nameof(ErrorMessage));
    }
}
