/*
 * Supports the material library window with error-message mapping for failed operations, an
 * import-failure dialog and selection restoring, alongside two routed commands identified by name.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia;
using Eltador.AvaloniaTheme;
using Eltador.License.Services;
using Eltador.ViewModels.MaterialLibrary;
using Eltador.WebServices.Errors;

namespace Eltador.Views.MaterialLibrary;

public partial class MaterialLibraryWindow : EltadorWindow
{
    public static RoutedCommand ImportMaterialsCommand { get; } = new RoutedCommand("ImportMaterials");

    public static RoutedCommand DeselectAllMaterialsCommand { get; } = new RoutedCommand("DeselectAllMaterials");

    /// <summary>
    /// Cancellation maps to null, and any exception type not listed falls back to the caller's
    /// default, which is also null when none is given.
    /// </summary>
    public static string? GetExceptionMessage(Exception ex, string? defaultErrorMessage = null) => ex switch
    {
        InactiveLicenseException => Eltador.Localization.Licensing.WindowLicense_StatusPending_Body,
        HttpRequestException => Eltador.Localization.MaterialLibrary.Library_HttpRequestError_Body,
        ApiClientException => Eltador.Localization.Miscellaneous.WebServices_ServerError_Body,
        OperationCanceledException => null,
        _ => defaultErrorMessage
    };

    /// <summary>
    /// Returns the dialog task so callers can await its dismissal; OK is the only button.
    /// </summary>
    private Task ImportFailed()
    {
        return MessageBox.ShowAsync(
            this,
            Eltador.Localization.MaterialLibrary.Import_ImportFailed_Title,
            Eltador.Localization.MaterialLibrary.Import_ImportFailed_Body,
            builder => builder.WithOkButton());
    }

    /// <summary>
    /// Adds to the existing selection without clearing it, so items already selected stay selected
    /// alongside these.
    /// </summary>
    private void ReselectMaterials(IEnumerable<MaterialDefinitionViewModel> remainingMaterials)
    {
        foreach (MaterialDefinitionViewModel material in remainingMaterials)
        {
            MaterialList.SelectedItems.Add(material);
        }
    }
}
