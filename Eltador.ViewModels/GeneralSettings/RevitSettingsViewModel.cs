using Eltador.BasicTypes;
using Eltador.EltadorSettings;

namespace Eltador.ViewModels.GeneralSettings;

/// <summary>The Revit tab: which material a surface takes, Revit's view filters, ArchVision content replacement.</summary>
public partial class RevitSettingsViewModel(ISettingsDataProvider settingsDataProvider)
{
    public GeneralSetting<MaterialSelection> MaterialSelection { get; } =
        new(settingsDataProvider.CurrentSettingsData.CreateProperty<Setting.MaterialSelection, MaterialSelection>(), needsRestart: true);

    public GeneralSetting<bool> DisplayRevitFilters { get; } =
        new(settingsDataProvider.CurrentSettingsData.CreateProperty<Setting.DisplayRevitFilters, bool>(), needsRestart: true);

    public GeneralSetting<bool> ReplaceArchVision { get; } =
        new(settingsDataProvider.CurrentSettingsData.CreateProperty<Setting.ReplaceArchVision, bool>(), needsRestart: true);

    /// <summary>A Revit setting was changed; it applies at the next export of the model.</summary>
    public bool IsRestartRequired => MaterialSelection.IsRestartRequired || DisplayRevitFilters.IsRestartRequired || ReplaceArchVision.IsRestartRequired;
}
