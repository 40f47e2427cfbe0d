/*
 * Dialog that lets the user pick a folder for imported textures and stores it in the general
 * settings. The constructor fills the path from the exporter. The folder picker replaces the path,
 * marks the dialog dirty and asks commands to requery, so Save_CanExecute runs again. Save writes
 * the path to settings, persists them and closes with Ok, while Cancel closes with Cancel.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Eltador.AvaloniaTheme;
using Eltador.EltadorSettings;
using static Eltador.EltadorSettings.Setting;
using Eltador.Localization;
using Eltador.ViewModels.Materials.ExchangeableExport;

namespace Eltador.Views.MaterialLibrary;

public partial class ImportedTexturePathWindow : DialogWindow, INotifyPropertyChanged
{
    /// <summary>
    /// Set to true by PromptForInitialTexturePathAsync, which keeps Save enabled without any edit
    /// so the prefilled path can be accepted as it is.
    /// </summary>
    public static readonly StyledProperty<bool> IsInitialPromptProperty =
        AvaloniaProperty.Register<ImportedTexturePathWindow, bool>(nameof(IsInitialPrompt));

    public bool IsInitialPrompt
    {
        get => GetValue(IsInitialPromptProperty);
        set => SetValue(IsInitialPromptProperty, value);
    }
    
    private readonly ISettingsDataProvider _settingsDataProvider;
    
    private readonly IExchangeableMaterialExporter _exchangeableMaterialExporter;
    
    /// <summary>
    /// Set only after a folder is picked. Together with IsInitialPrompt and an empty stored
    /// setting, it decides whether Save is enabled.
    /// </summary>
    private bool HasUnsavedChanges { get; set; }
    
    [System.Obsolete("Do not construct this object directly. Resolve it from an AutoFac container instead.", true)]
    public ImportedTexturePathWindow()
    {
        AvaloniaContext.Current.Resolve(out _settingsDataProvider);
        AvaloniaContext.Current.Resolve(out _exchangeableMaterialExporter);

        InitializeComponent();

        TextureFilePath.Filepath = _exchangeableMaterialExporter.ImportedTexturesPath;
    }
    
    public async Task<bool> PromptForInitialTexturePathAsync(Window owner)
    {
        IsInitialPrompt = true;
        
        // Any result other than Ok gives false, including Cancel and a null result.
        return await ShowDialog<DialogResult?>(owner) == DialogResult.Ok;
    }
    
    private async void FilePath_SelectTexturePath(object? sender, RoutedEventArgs e)
    {
        var storageProvider = GetTopLevel(this)!.StorageProvider;

        var options = new FolderPickerOpenOptions
        {
            Title = Localization.MaterialLibrary.ImportTexturePath_Title,
            SuggestedStartLocation = await storageProvider.TryGetFolderFromPathAsync(TextureFilePath.Filepath),
            AllowMultiple = false,
        };

        var result = await storageProvider.OpenFolderPickerAsync(options);

        // A cancelled picker returns an empty list, which leaves both the path and the dirty flag
        // unchanged.
        if (result.Count > 0)
        {
            TextureFilePath.Filepath = result[0].TryGetLocalPath();
            HasUnsavedChanges = true;
        }

        // Runs even when nothing was picked, so the enabled state of Save is always recomputed.
        RoutedCommand.InvalidateRequerySuggested();
    }

    private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        var pathIsNull = string.IsNullOrEmpty(_settingsDataProvider.CurrentSettingsData.GetValue<ImportedTexturesPath, string>());
        
        // Example: opened outside the initial prompt, with a stored path and no edits, all three
        // are false and Save is disabled.
        e.CanExecute = IsInitialPrompt || HasUnsavedChanges || pathIsNull;
        e.Handled = true;
    }

    private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        _settingsDataProvider.CurrentSettingsData.SetValue<ImportedTexturesPath, string>(TextureFilePath.Filepath);
        _settingsDataProvider.SaveGeneralSettings();

        Close(DialogResult.Ok);
    }

    private void Cancel_Click(object? sender, RoutedEventArgs e)
    {
        Close(DialogResult.Cancel);
    }
}
