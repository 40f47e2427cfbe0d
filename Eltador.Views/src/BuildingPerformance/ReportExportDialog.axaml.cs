/*
 * Collects the settings for a building performance report export and returns them as the dialog
 * result. The constructor gets its services and view model from the application container. The
 * Export button asks the user for a target file and closes the dialog only when a path comes back.
 * The suggested file name joins the active document's name, the report type's title and today's
 * date, and the report type also sets the format: PDF for summaries, an Excel workbook for
 * details.
 */
using Autofac;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Eltador.FileSystem;
using Eltador.ViewModels.BuildingPerformance;
using BP = Eltador.Localization.BuildingPerformance;
using AvaloniaTheme = Eltador.AvaloniaTheme;

namespace Eltador.Views.BuildingPerformance;

/// <summary>
///     Dialog window used to specify parameters for exporting building performance reports.
/// </summary>
public partial class ReportExportDialog : AvaloniaTheme.DialogWindow
{
    /// <summary>
    /// Called on each export prompt to get the storage provider for the save picker.
    /// </summary>
    private readonly Func<IStorageProvider> _storageProviderFactory;
    private readonly IApplicationDirectories _applicationDirectories;
    private readonly Cad.Documents.ICadDocuments _cadDocuments;

    private ReportExportDialogViewModel ViewModel { get; }

    /// <summary>
    /// Filter for detail reports; its first pattern "*.xlsx" also gives the default extension
    /// "xlsx".
    /// </summary>
    private static FilePickerFileType Excel { get; } = new FilePickerFileType("Excel workbook")
    {
        Patterns = ["*.xlsx"],
        AppleUniformTypeIdentifiers = ["org.openxmlformats.spreadsheetml.sheet"],
        MimeTypes = ["application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"]
    };

    /// <summary>
    ///     Instantiate new dialog from DI-container content.
    /// </summary>
    public ReportExportDialog()
    {
        AvaloniaContext.Current.Resolve(out _storageProviderFactory);
        AvaloniaContext.Current.Resolve(out _applicationDirectories);
        AvaloniaContext.Current.Resolve(out _cadDocuments);

        // The view model is set as DataContext before InitializeComponent, so bindings in the
        // markup resolve against it.
        DataContext = ViewModel = AvaloniaContext.Current.Resolve<ReportExportDialogViewModel>();

        InitializeComponent();
    }

    private async void Export_Click(object? sender, RoutedEventArgs e)
    {
        // In the case of Escape/Cancel, the result will be null.
        var fileName = await PromptForReportExportFileAsync();

        // Empty also covers a chosen file with no local path, so the dialog stays open with no
        // result.
        if (string.IsNullOrEmpty(fileName))
        {
            return;
        }

        var reportExportSettings = new ReportExportSettings
        {
            ReportType = ViewModel.ReportType,
            UnitSystem = ViewModel.SelectedUnitSystem.Value,
            FilePath = fileName
        };

        // The settings become the dialog's result for the code that awaited this dialog.
        Close(reportExportSettings);
    }

    private async Task<string?> PromptForReportExportFileAsync()
    {
        // Fails before any picker opens, because the suggested file name is built from the
        // document name.
        if (_cadDocuments.ActiveDocument is null || string.IsNullOrEmpty(_cadDocuments.ActiveDocument.Name))
        {
            throw new InvalidOperationException("Cannot export report: Report Export requires an Active Document with a Name.");
        }

        var reportType = ViewModel.ReportType;

        // Get the report type name for the file name.
        var title = _cadDocuments.ActiveDocument.Name + "_";

        IReadOnlyList<FilePickerFileType> fileTypeFilter;
        // The report type picks both the title part of the name and the one allowed file type; any
        // other value throws.
        switch (reportType)
        {
            case ReportType.Summary:
                // Spaces are removed so the title joins the name as one token, e.g. "Summary
                // Report" becomes "SummaryReport".
                title += BP.ReportExport_Dialog_Summary_Title.Replace(" ", "");
                fileTypeFilter = [FilePickerFileTypes.Pdf];
                break;
            case ReportType.Detail:
                title += BP.ReportExport_Dialog_Detailed_Title.Replace(" ", "");
                fileTypeFilter = [Excel];
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(reportType), reportType, null);
        }

        // Add the date.
        title += $"_{DateTime.Now:yyyyMMdd}";

        // Remove the '*.' part of the pattern.
        var extension = fileTypeFilter[0].Patterns![0].TrimStart(['*', '.']);

        var storageProvider = _storageProviderFactory();
        // The picker opens in the user's documents folder, e.g. document "Tower" with a detail
        // report suggests "Tower_" plus the detailed title, the yyyyMMdd date and ".xlsx".
        var saveFileOptions = new FilePickerSaveOptions
        {
            Title = BP.ReportExport_Dialog_Title,
            SuggestedStartLocation = await storageProvider.TryGetFolderFromPathAsync(_applicationDirectories.UserDocuments),
            SuggestedFileName = title + "." + extension,
            DefaultExtension = extension,
            FileTypeChoices = fileTypeFilter
        };

        var file = await storageProvider.SaveFilePickerAsync(saveFileOptions);
        // Null when cancelled, or when the chosen file has no local path.
        return file?.TryGetLocalPath();
    }
}
