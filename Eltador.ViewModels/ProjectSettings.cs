using System.Text.Json;

namespace Eltador.ViewModels;

/// <summary>
/// The user's choices kept in a JSON file (when a path is given): the last folders of the file
/// dialogs and the prompt switches. <see cref="Save"/> writes them.
/// </summary>
public partial class ProjectSettings : IProjectSettings
{
    private readonly string? _filePath;
    private readonly Data _data;

    public ProjectSettings(string? filePath = null)
    {
        _filePath = filePath;
        _data = filePath is not null && File.Exists(filePath)
            ? JsonSerializer.Deserialize<Data>(File.ReadAllText(filePath)) ?? new Data()
            : new Data();
    }

    public bool LightPresetClosePromptEnabled
    {
        get => _data.LightPresetClosePromptEnabled;
        set => _data.LightPresetClosePromptEnabled = value;
    }

    public bool ShowCustomerSatisfactionSurvey
    {
        get => _data.ShowCustomerSatisfactionSurvey;
        set => _data.ShowCustomerSatisfactionSurvey = value;
    }

    /// <summary>The Veras web app's address; the settings file can point it elsewhere.</summary>
    public string VerasEndpoint => _data.VerasEndpoint;

    public string? GetLastUsedPath(string settingName) => _data.LastUsedPaths.GetValueOrDefault(settingName);

    public void SetLastUsedPath(string settingName, string? path)
    {
        if (path is null)
        {
            _data.LastUsedPaths.Remove(settingName);
        }
        else
        {
            _data.LastUsedPaths[settingName] = path;
        }
    }

    public void Save()
    {
        if (_filePath is not null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_filePath))!);
            File.WriteAllText(_filePath, JsonSerializer.Serialize(_data));
        }
    }

    private sealed partial class Data
    {
        public bool LightPresetClosePromptEnabled { get; set; } = true;
        public bool ShowCustomerSatisfactionSurvey { get; set; } = true;
        public string VerasEndpoint { get; set; } = "https://veras.vendor.example/";
        public Dictionary<string, string> LastUsedPaths { get; set; } = [];
    }
}
