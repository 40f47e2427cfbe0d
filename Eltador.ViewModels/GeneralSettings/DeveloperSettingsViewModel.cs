/*
 * Reads and writes three developer settings directly through the current settings data, raising
 * PropertyChanged after each write, and opens the log folder in the shell.
 */
using System.Diagnostics;
using Eltador.EltadorSettings;
using Eltador.Execution;
using Eltador.FileSystem;

namespace Eltador.ViewModels.GeneralSettings;

/// <summary>
/// The developer tab: which web-service endpoint to use, the folder of the renderer binaries, and
/// whether the renderer's pre.cfg wins at start; it opens the log folder.
/// </summary>
public partial class DeveloperSettingsViewModel(ISettingsDataProvider settingsDataProvider, IProcessProvider processProvider,
    IApplicationDirectories applicationDirectories) : ObservableObject
{
    /// <summary>
    /// Fetched anew on every access rather than cached.
    /// </summary>
    private ISettingsData Data => settingsDataProvider.CurrentSettingsData;

    public IReadOnlyList<string> WebserviceEndpoints { get; } = ["Production", "Sandbox", "Local"];

    public string SelectedWebserviceEndpoint
    {
        // A null or empty stored endpoint reads as the first entry, "Production"; the stored value
        // itself is left unchanged.
        get => Data.GetValue<Setting.WebserviceEndpoint, string>() is { Length: > 0 } endpoint ? endpoint : WebserviceEndpoints[0];
        set
        {
            Data.SetValue<Setting.WebserviceEndpoint, string>(value);
            RaisePropertyChanged();
        }
    }

    public string RendererBinariesPath
    {
        get => Data.GetValue<Setting.RendererBinariesPath, string>();
        set
        {
            Data.SetValue<Setting.RendererBinariesPath, string>(value);
            RaisePropertyChanged();
        }
    }

    public bool PrioritizePreCfgDuringStartup
    {
        get => Data.GetValue<Setting.PrioritizePreCfgDuringStartup, bool>();
        set
        {
            Data.SetValue<Setting.PrioritizePreCfgDuringStartup, bool>(value);
            RaisePropertyChanged();
        }
    }

    public void OpenLogs()
    {
        var logs = Path.Combine(applicationDirectories.LocalUserData, "Logs");
        // Creates the folder when it is missing and does nothing when it exists, so the shell
        // always has a folder to open.
        Directory.CreateDirectory(logs);
        processProvider.Start(new ProcessStartInfo(logs) { UseShellExecute = true });
    }
}
