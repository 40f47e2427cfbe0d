/*
 * Runs the panorama tile's sharing and export actions: copying the view link or QR code to the
 * clipboard, saving the QR code or the panorama image through a save-file picker, and building the
 * brushes and icon theme used by the tile. Each clipboard or save action shows a message box on
 * the tile's window when the operation reports failure. The view model supplies the link, QR
 * bitmap, project name, creation time and image saving.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Eltador.AvaloniaTheme;
using Eltador.Localization;
using Eltador.ViewModels.Panorama;
using SkiaSharp;

namespace Eltador.Views.Settings.Account;

using Panorama = Eltador.Localization.Panorama;

public partial class PanoramaTile : UserControl
{
    /// <summary>
    /// Waits 30 ms so the pointer has time to move onto the popup. The popup closes only if the
    /// pointer is not over it by then.
    /// </summary>
    private async Task WaitAndClosePopup()
    {
        await Task.Delay(30);
        if (!_popup.IsPointerOverPopup)
            ClosePopup(false);
    }

    private async Task SaveViewLink()
    {
        var window = EltadorWindow.GetWindow(this);
        // TrySetTextAsync reports failure by returning false. The link copy reuses the QR-copy
        // error title and body.
        if (! await _safeClipboard.TrySetTextAsync(window, ViewModel.ViewLink))
        {
            await MessageBox.ShowAsync(window,
                Panorama.CopyQR_ClipboardError_Title,
                Panorama.CopyQR_ClipboardError_Body,
                b => b.WithOkButton(null, null));
        }
    }

    private async Task CopyQRCode()
    {
        var window = EltadorWindow.GetWindow(this);
        if (!await _safeClipboard.TrySetImageAsync(window, ViewModel.QRCode))
        {
            await MessageBox.ShowAsync(window,
                Panorama.CopyQR_ClipboardError_Title,
                Panorama.CopyQR_ClipboardError_Body,
                b => b.WithOkButton(null, null));
        }
    }
    
    private async Task SaveQRCode()
    {
        // The suggested name always ends in .jpg, but the user may pick another extension. The
        // extension of the chosen path then sets the output format.
        var file = await TopLevel.GetTopLevel(this).StorageProvider.SaveFilePickerAsync(new() 
        {
            FileTypeChoices = SaveFileDialogFilterOfSupportedFormats,
            SuggestedFileName = $"{Panorama.Panorama_Title}_qr_{ViewModel.ViewId}.jpg",
            Title = Panorama.SaveQR_Title
        });
        if (file != null)
        {
            string path = file.TryGetLocalPath();
            using (var resultFile = _fileSystemProvider.OpenWrite(path))
            {
                // BMP output goes through a separate writer fed with the raw bytes and dimensions.
                // Every other format is encoded by the bitmap at quality 100.
                SKEncodedImageFormat targetFormat = PanoramaUtils.FilepathToFormat(path);
                if (targetFormat == SKEncodedImageFormat.Bmp)
                    PanoramaUtils.WriteBmpToStream(resultFile, ViewModel.QRCode.Bytes, ViewModel.QRCode.Width,
                        ViewModel.QRCode.Height);
                else
                    ViewModel.QRCode.Encode(resultFile, targetFormat, 100);
            }
        }
    }
    
    private async Task SaveImage()
    {
        string projectName = ViewModel.Project;

        // Remove the .rvt extension from the project name
        if (projectName != null && projectName.EndsWith(".rvt"))
        {
            // The range drops the last four characters, so "Tower.rvt" becomes "Tower". The check
            // is case-sensitive, so "Tower.RVT" is left unchanged.
            projectName = projectName[..^".rvt".Length];
        }

        var timeOfCreation = ViewModel.TimeOfCreation;
        // Local time with the invariant culture keeps the name stable across locales. For example,
        // 14:05:09 local time gives a name ending in "-14-05-09".
        timeOfCreation = timeOfCreation.ToLocalTime();
        string formattedTimeOfCreation = timeOfCreation.ToString("yyyy-MM-dd-HH-mm-ss", CultureInfo.InvariantCulture);
        // If Project is null, the name has an empty segment between two underscores.
        string suggestedFileName = $"{Panorama.Panorama_Title}_{projectName}_{formattedTimeOfCreation}.jpg";

        var file = await TopLevel.GetTopLevel(this).StorageProvider.SaveFilePickerAsync(new()
        {
            FileTypeChoices = SaveFileDialogFilterOfSupportedFormats,
            SuggestedFileName = suggestedFileName,
            Title = Panorama.Save_Title
        });
        if (file != null)
        {
            string path = file.TryGetLocalPath();
            // SaveToFileAsync reports failure by returning false. The error message shows only the
            // file name, not its folder.
            if (!await ViewModel.SaveToFileAsync(path))
            {
                var window = EltadorWindow.GetWindow(this);
                await MessageBox.ShowAsync(window, Panorama.Save_Error_Title,
                    string.Format(Panorama.Save_Error_Body, Path.GetFileName(path)),
                    b => b.WithOkButton(null, null));
            }
        }
    }

    private SolidColorBrush CreatePrimaryBlueBrush()
    {
        var brush = new SolidColorBrush();
        // If the resource is missing or is not a Color, the brush keeps its default color.
        if (this.TryFindResource("PrimaryBlueColor", out var color) && color is Color primaryBlue)
            brush.Color = primaryBlue;
        return brush;
    }

    private static SolidColorBrush CreateLightGrayBrush()
    {
        return new SolidColorBrush { Color = Color.FromUInt32(0xFFD9D9D9) };
    }

    /// <summary>
    /// The theme inherits from the MigrationReadyIndicator theme only when that resource exists and
    /// is a ControlTheme. The as-cast otherwise leaves BasedOn null.
    /// </summary>
    private ControlTheme CreateMigrationIndicatorTheme()
    {
        var theme = new ControlTheme(typeof(EltadorColorIcon));
        if (this.TryFindResource("MigrationReadyIndicator", out var basedOn))
            theme.BasedOn = basedOn as ControlTheme;
        theme.Setters.Add(new Setter(WidthProperty, 24d));
        theme.Setters.Add(new Setter(HeightProperty, 24d));
        // The binding resolves against the icon's DataContext, so it shows or hides the icon as
        // ShowMigrationIndicator changes.
        theme.Setters.Add(new Setter(IsVisibleProperty, new Binding("ShowMigrationIndicator")));
        theme.Setters.Add(new Setter(EltadorColorIcon.FillBrushProperty, new ImmutableSolidColorBrush(0xFFD3D3D3)));
        theme.Setters.Add(new Setter(EltadorColorIcon.BrushProperty, new ImmutableSolidColorBrush(0xFF000000)));
        theme.Setters.Add(new Setter(DockPanel.DockProperty, Dock.Right));
        theme.Setters.Add(new Setter(OpacityProperty, 0.8));
        theme.Setters.Add(new Setter(MarginProperty, new Thickness(0, 4, 4, 0)));
        return theme;
    }
}
