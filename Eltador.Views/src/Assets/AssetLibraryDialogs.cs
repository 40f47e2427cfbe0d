/*
 * Provides the asset library's dialog helpers. One shows a folder picker. One turns asset-loading
 * exceptions into an error dialog for the user. One asks whether the editor's output directory
 * should follow the local assets directory. Each method is static, takes the owner window or
 * storage provider from the caller, and awaits the dialog before it returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia.Controls;
using Eltador.AvaloniaTheme;
using Eltador.Cad.Assets;
using Eltador.Localization;
using Eltador.WebServices.Errors;
using Avalonia.Platform.Storage;
using Strings = Eltador.Localization;

namespace Eltador.Views.Assets;

public static class AssetLibraryDialogs
{
    public static RoutedCommand ChooseLocalAssetsDirectoryCommand { get; } = new("Choose Local Assets Directory");

    /// <summary>
    /// Returns the local path of the first folder picked. It returns null when the picker is
    /// cancelled or the folder has no local path.
    /// </summary>
    public static async Task<string?> ChooseLocalAssetDirectoryAsync(IStorageProvider storageProvider, string? localAssetsDirectory)
    {
        var folderPickerOptions = new FolderPickerOpenOptions
        {
            Title = Strings.Assets.Library_LocalDirectory_Button
        };
        if (!string.IsNullOrEmpty(localAssetsDirectory))
        {
            // Only a non-empty directory is turned into a start location. The lookup may give
            // null, and then the picker opens at its default place.
            folderPickerOptions.SuggestedStartLocation = await storageProvider.TryGetFolderFromPathAsync(localAssetsDirectory);
        }

        var result = await storageProvider.OpenFolderPickerAsync(folderPickerOptions);
        return result
            .Select(storageFolder => storageFolder.TryGetLocalPath())
            .FirstOrDefault();
    }

    public static async Task HandleLoadingErrorsAsync(EltadorWindow parent, Exception ex, string directory, AssetSourceType source)
    {
        // The added characters widen the invalid set beyond what Path.GetInvalidPathChars reports.
        // Distinct drops any that overlap.
        var invalidChars = Path.GetInvalidPathChars().Concat(new[] { '"', '<', '>', '*', '?' }).Distinct();
        // An IOException on a directory that contains any of these characters gets the
        // invalid-directory dialog. Every other failure goes to the generic error box.
        if (ex is IOException && invalidChars.Any(directory.Contains))
        {
            // Awaiting a one-millisecond delay makes the method yield before the modal dialog is
            // shown. The same step is repeated in the other branch.
            await Task.Delay(1);
            await new InvalidDirectoryDialog(directory, source)
            {
                EltadorTheme = parent.EltadorTheme
            }.ShowDialog(parent);
        }
        else
        {
            // Remote HTTP failures and API client errors get their own text. Only an IOException
            // appends its message, after a blank line under the local access text.
            var body = ex switch
            {
                HttpRequestException => Strings.Assets.Library_AccessError_Remote_Body,
                ApiClientException => Strings.Miscellaneous.WebServices_ServerError_Body,
                IOException => Strings.Assets.Library_AccessError_Local_Body + "\n\n" + ex.Message,
                _ => Strings.Assets.Library_AccessError_Local_Body
            };
            await Task.Delay(1);
            await MessageBox.ShowAsync(parent, Strings.Assets.Library_AccessError_Title, body,
                b => b.WithOkButton(),
                MessageBox.ErrorIcon);
        }
    }

    /// <summary>
    /// Returns editorOutputDirectory unchanged when either value is null or empty, or when the two
    /// strings are equal. Otherwise it asks the user. Ok picks localAssetsDirectory, and any other
    /// result keeps the editor directory.
    /// </summary>
    public static async Task<string?> TryResolveOutputDirectoryDivergenceAsync(EltadorWindow parent, string? editorOutputDirectory, string? localAssetsDirectory)
    {
        if (string.IsNullOrEmpty(editorOutputDirectory) || string.IsNullOrEmpty(localAssetsDirectory) || editorOutputDirectory == localAssetsDirectory)
            return editorOutputDirectory;

        var result = await MessageBox.ShowAsync(parent,
            Strings.Assets.Library_CustomAsset_OutputMismatch_Title,
            Strings.Assets.Library_CustomAsset_OutputMismatch_Body,
            footer => footer
                .WithOkButton(Strings.Assets.Library_CustomAsset_OutputMismatch_Replace_Button, builder => builder.Customize(replaceButton => ToolTip.SetTip(replaceButton, string.Format(Strings.Assets.Library_CustomAsset_OutputMismatch_Replace_Text, localAssetsDirectory))))
                .WithCancelButton(Strings.Assets.Library_CustomAsset_OutputMismatch_Keep_Button, builder => builder.Customize(keepButton => ToolTip.SetTip(keepButton, string.Format(Strings.Assets.Library_CustomAsset_OutputMismatch_Keep_Text, editorOutputDirectory))))
        );
        return result == DialogResult.Ok
            ? localAssetsDirectory
            : editorOutputDirectory;
    }
}
