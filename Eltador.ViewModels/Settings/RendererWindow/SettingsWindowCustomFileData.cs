/*
 * Mirrors a string setting into FilePath: the path is copied at construction and again whenever
 * the setting's ActiveValue changes. Each real change of FilePath re-raises IsFileMissing and
 * ErrorMessage.
 */
using System.ComponentModel;
using Eltador.EltadorSettings;
using Eltador.Localization;

namespace Eltador.ViewModels.Settings;

/// <summary>A file the renderer window is customised with (icon, loading screen, overlay): its setting and whether the file is there.</summary>
public class SettingsWindowCustomFileData : ObservableObject
{
    private string _filePath;

    public SettingsWindowCustomFileData(ICurrentSingleSetting<string> fileData)
    {
        FileData = fileData;
        _filePath = fileData.ActiveValue;
        FileData.PropertyChanged += OnFileDataChanged;
    }

    public ICurrentSingleSetting<string> FileData { get; }

    public string FilePath
    {
        get => _filePath;
        set
        {
            if (SetProperty(ref _filePath, value))
            {
                RaisePropertyChanged(nameof(IsFileMissing));
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }
    }

    /// <summary>
    /// An empty path is not missing; File.Exists runs on every read, so a file deleted later only
    /// shows once something re-raises these properties.
    /// </summary>
    public bool IsFileMissing => !string.IsNullOrEmpty(FilePath) && !File.Exists(FilePath);

    public string? ErrorMessage => IsFileMissing ? $"{Miscellaneous.Generic_FileNotFound} {FilePath}" : null;

    /// <summary>The path when the file is there, else null.</summary>
    public string? ExistingFilePath => string.IsNullOrEmpty(FilePath) || IsFileMissing ? null : FilePath;

    public void ClearData()
    {
        // The setting is cleared first; if that raises its change, OnFileDataChanged already
        // empties FilePath and the next line changes nothing.
        FileData.ActiveValue = string.Empty;
        FilePath = string.Empty;
    }

    private void OnFileDataChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(FileData.ActiveValue))
        {
            FilePath = FileData.ActiveValue;
        }
    }
}
