/*
 * Lets the user pick one SketchUp .skp file through the platform file picker and turns it into an
 * ExternalDocument on the bound view model. The picker opens in the folder remembered under
 * LastPathSettingName in the project settings. A successful pick stores the chosen file's folder
 * there for next time. The click handler replaces EditedObject only when a document comes back.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Autofac;
using System.IO;
using Avalonia;
using Eltador.Cad.CustomObjects;
using Eltador.ExtensionMethods;
using Eltador.FileSystem;
using Eltador.Localization;
using Eltador.ViewModels;
using Eltador.ViewModels.CustomObjects;

#pragma warning disable CA1416

namespace Eltador.Views.CustomObjects;

public partial class ExternalDocumentEditControl : Avalonia.Controls.UserControl
{
    /// <summary>
    /// The filter uses the "name|pattern" form that GetFilePickerTypesList turns into picker file
    /// types.
    /// </summary>
    private static readonly string SkpFileFilter = SketchUp.ExportedModels_Name + "|*.skp";

    private readonly IFileSystemProvider _fileSystemProvider;
    private readonly IProjectSettings _projectSettings;

    /// <summary>
    /// A null DataContext gives null here, and a DataContext of another type makes the cast throw.
    /// </summary>
    public ExternalDocumentEditViewModel ViewModel => (ExternalDocumentEditViewModel)DataContext;

    public ExternalDocumentEditControl()
    {
        AvaloniaContext.Current.Resolve(out _fileSystemProvider);
        AvaloniaContext.Current.Resolve(out _projectSettings);

        InitializeComponent();
    }

    public async Task<ExternalDocument> OpenExternalDocumentAsync()
    {
        var storageProvider = TopLevel.GetTopLevel(this).StorageProvider;
        var filePickerOpenOptions = new FilePickerOpenOptions
        {
            FileTypeFilter = SkpFileFilter.GetFilePickerTypesList(),
            SuggestedStartLocation =
                await storageProvider.TryGetFolderFromPathAsync(_projectSettings.GetLastUsedPath(LastPathSettingName)),
            AllowMultiple = false
        };

        var result = await storageProvider.OpenFilePickerAsync(filePickerOpenOptions);
        // A cancelled picker returns an empty list, so null is returned and the stored folder
        // stays unchanged.
        if (result.Count == 0)
        {
            return null;
        }

        var filePath = result[0].TryGetLocalPath();
        // TryGetLocalPath can give null for non-local storage items, so those picks also yield
        // null.
        if (string.IsNullOrEmpty(filePath) || !_fileSystemProvider.Exists(filePath))
        {
            return null;
        }

        // For example, picking C:\Models\house.skp stores C:\Models.
        _projectSettings.SetLastUsedPath(LastPathSettingName, Path.GetDirectoryName(filePath));

        return new ExternalDocument {Filepath = filePath};
    }
    
    #region Event handlers

    private async void DocumentFileSelect(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
        var externalDocument = await OpenExternalDocumentAsync();
        if (externalDocument != null)
        {
            ViewModel.EditedObject = externalDocument;
        }
    }

    #endregion
}
