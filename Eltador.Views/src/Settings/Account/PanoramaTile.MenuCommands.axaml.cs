/*
 * Provides the kebab-menu actions of a panorama tile: opening the panorama in a browser, copying
 * its link, copying or saving a QR bitmap, and exporting the capture to a file. A click on the
 * kebab button records the tile as the shared menu owner before showing the flyout, and the static
 * commands built in the constructor send the browser and link actions to that owner. Those actions
 * read the project and panorama ids from a PanoramaViewModel DataContext and return silently when
 * it or its RecordedCapture is missing. The export gzips the serialized capture, zips it with the
 * image and hands a UTF-8 stream to the view-model layer, while closing the flyout notifies the
 * view model.
 */
using System;
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Eltador.Account.Chaos.ViewModels;
using Eltador.Account.Chaos.Webservices;
using Eltador.AvaloniaTheme;
using Eltador.AvaloniaTheme.Engine;
using Eltador.AvaloniaTheme.ViewModels.Commands;
using Eltador.Common;
using Eltador.Common.UpdateManagement.Versioning;
using Eltador.Core.Wpf.Bitmaps;
using Eltador.Localization;
using Eltador.Logging;
using Eltador.Panorama.Adapter;
using Eltador.Settings;
using AI = Avalonia.Input;
using RM = Eltador.AvaloniaTheme.RoutedCommand;

namespace Eltador.Views.Settings.Account;

/// <summary>
///     This user control displays a single recorded panorama in a tile.
/// </summary>
public partial class PanoramaTile : UserControl
{
    #region Fields

    public static readonly StyledProperty<bool> PopupFlippedProperty =
        AvaloniaProperty.Register<PanoramaTile, bool>(nameof(PopupFlipped));

    /// <summary>
    /// Shared by all tiles and set just before a flyout is shown, so commands invoked from that
    /// flyout resolve to the tile whose menu is open.
    /// </summary>
    private static PanoramaTile? _menuOwner;

    #endregion

    #region Constructors

    /// <summary>
    ///     Initializes a new instance of the <see cref="Eltador.Views.Settings.Account.PanoramaTile" /> class.
    /// </summary>
    public PanoramaTile()
    {
        InitializeComponent();

        // The commands are static, so they act on the tile whose menu was opened last, falling
        // back to this instance until any menu has been opened.
        ViewInCloudCommand = new RM(() => (_menuOwner ?? this).OpenPanoramaInBrowser());
        CopyLinkCommand = new RM((object? p) => (_menuOwner ?? this).CopyPanoramaLink(p));
        // Every new tile reassigns all four static commands, so these two are bound to the tile
        // constructed last; they act only on the bitmap passed as the command parameter.
        CopyQrCommand = new RM(CopyPanoramaQrCode);
        SaveQrToFileCommand = new RM(SaveQrToFile);

        Unloaded += CloseQrPopupOnUnload;
    }

    #endregion

    #region Properties

    public static RM? ViewInCloudCommand { get; set; }

    public static RM? CopyLinkCommand { get; set; }

    public static RM? SaveQrToFileCommand { get; set; }

    public static RM? CopyQrCommand { get; set; }

    public bool PopupFlipped
    {
        get => GetValue(PopupFlippedProperty);
        set => SetValue(PopupFlippedProperty, value);
    }

    #endregion

    #region Methods

    private void KebabMenu_Click(object sender, RoutedEventArgs e)
    {
        // Only a Button carrying a flyout opens a menu; otherwise the menu owner stays unchanged.
        if (sender is not Button control || control.Flyout is not FlyoutBase flyout)
        {
            return;
        }

        // Must precede ShowAt so any command run from the flyout already targets this tile.
        _menuOwner = this;
        flyout.ShowAt(control);
    }

    private void OpenPanoramaInBrowser()
    {
        if (DataContext is not PanoramaViewModel { RecordedCapture: not null } vm)
        {
            return;
        }

        var projectId = vm.RecordedCapture.ProjectId;
        var id = vm.RecordedCapture.PanoramaId;

        try
        {
            ExplorerHelper.Open("https://visuals.panorama-portal.example/panorama/view/project/" + projectId + "/" + id);
            // Logging sits inside the try, so an exception from opening the browser or from
            // building the event goes to the handler below.
            LogHelper.LogUsage(new
                DynamicEvent("openPanoramaInWeb", new
                {
                    event_id = "visualBrowserOpenPanoramaInWeb",
                    is_in_cloud = vm.UploadData!.IsInCloud,
                }));
        }
        catch (Exception ex)
        {
            ExceptionHandler.HandleUnexpectedException(ex,
                @"Error while opening panorama in Browser");
        }
    }

    private void SaveQrToFile(object? param)
    {
        // The parameter must be a CroppedBitmap or null, since any other type throws here; with
        // null nothing is saved but the usage event is still logged.
        var bitMap = (CroppedBitmap?)param;

        var saveFolder = Settings.MediaSettings.PanoramaFolder.Value;
        var fileName = "Panorama".GenerateFileName(UsageGoals.PanoramaSave, null, "png", false);
        bitMap?.SaveAsPngAndPrepareForDirectory(saveFolder, fileName);
        LogHelper.LogUsage(new
            DynamicEvent("savePanoramaQRCode",
                new { event_id = "visualBrowserSavePanoramaQRCode" }));
    }

    private void CopyPanoramaQrCode(object? param)
    {
        var bitMap = (CroppedBitmap?)param;
        var success = bitMap.CopyImageToClipboardAndVerify();
        // Usage is logged only when the clipboard copy is verified.
        if (success)
        {
            LogHelper.LogUsage(new
                DynamicEvent("copyPanoramaQRCode",
                    new { event_id = "visualBrowserCopyPanoramaQRCode" }));
        }
    }

    private void CopyPanoramaLink(object? param)
    {
        if (DataContext is not PanoramaViewModel { RecordedCapture: not null } vm)
        {
            return;
        }

        var projectId = vm.RecordedCapture.ProjectId;
        var id = vm.RecordedCapture.PanoramaId;

        var link = "https://visuals.panorama-portal.example/panorama/view/project/" + projectId + "/" + id;
        // The clipboard write is not awaited, and when there is no top level or clipboard nothing
        // is copied, yet the usage event below is still logged.
        TopLevel.GetTopLevel(this)?.Clipboard?.SetTextAsync(link);
        LogHelper.LogUsage(new
            DynamicEvent("copyPanoramaLink",
                new { event_id = "visualBrowserCopyPanoramaLink", }));
    }

    /// <summary>
    /// The handler is async void, so the try block is what keeps a failed load or serialization
    /// from escaping.
    /// </summary>
    private async void SaveToFile_Click(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not PanoramaViewModel vm || vm.RecordedCapture == null)
        {
            return;
        }

        try
        {
            var fileName = "Panorama".GenerateFileName(UsageGoals.PanoramaSave, null, "enscpanorama", false);
            var eventArgs = new StringToFileArgs(
                fileName,
                Settings.SettingsModel.MediaSettings.PanoramaFolder.Value);
            // The loaded result becomes the second input of GetZipData, which packs it together
            // with the serialized capture.
            var panoramaPath = await Panorama.PanoramaManager.LoadPanoramaImage(vm.RecordedCapture.ImagePath);
            // Each export is stamped with the local time and the running application version and
            // written with the manager's file format version.
            var serializedPanorama = ConfigurationManager.ObjectToGzipString(
                new Panorama.Panorama(vm.RecordedCapture)
                {
                    ExportDate = DateTime.Now,
                    Version = EltadorApplication.CurrentVersion.ToString(),
                },
                Panorama.PanoramaManager.FileFormatVersion);

            //save scene data in file hierarchy
            var serializedData = Panorama.PanoramaManager.GetZipData(serializedPanorama, panoramaPath);

            //encode data string to utf8
            var dataEncoded = System.Text.Encoding.UTF8.GetBytes(serializedData);
#pragma warning disable IDE0037
            eventArgs.DataStream = new MemoryStream(dataEncoded);
#pragma warning restore IDE0037
            // The panorama filter comes first, and "All files" is the fallback.
            eventArgs.FilterItems = [
                new() { Name = "Eltador Panorama File", Extensions = "*.enscpanorama" },
                new() { Name = "All files", Extensions = "*" },
            ];

            // If no view-model layer exists, nothing is written and no error is raised.
            EltadorApplication.Instance.ViewModelLayer?.WriteDataToFile(eventArgs);
        }
        catch (Exception ex)
        {
            ExceptionHandler.HandleUnexpectedException(ex,
                @"Error while exporting Panorama");
        }
    }

    private void Flyout_Closed(object? sender, EventArgs e)
    {
        if (DataContext is PanoramaViewModel vm)
        {
            // The command is optional and is skipped when the view model does not provide it.
            vm.KebabMenuClosedCommand?.Execute(null);
        }
    }

    #endregion
}
