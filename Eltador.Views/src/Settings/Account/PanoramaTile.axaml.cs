/*
 * Shows one panorama item as a tile with a hover popup of actions: open the view link, copy the
 * link or the QR image to the clipboard, and save the panorama or its QR code to a file the user
 * picks. The popup comes from the template and is hooked to pointer events on load and unhooked on
 * unload. An ancestor PanoramaManagement, if present, can force-close popups or turn opening on
 * and off through routed events. While the kebab flyout is open, a flag keeps the popup from
 * closing and from reopening. Each property change on the view model asks routed commands to
 * re-query CanExecute.
 */
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using Eltador.AvaloniaTheme;
using Eltador.ExtensionMethods;
using Eltador.FileSystem;
using Eltador.Localization;
using Eltador.ViewModels.Panorama;
using Eltador.ViewModels.Uploads;
using SkiaSharp;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Eltador.Views.Settings.Account;

using Panorama = Eltador.Localization.Panorama;

/// A control representing a Panorama in Eltador CLOUD.
public partial class PanoramaTile : UserControl
{
    /// <summary>
    /// Both save pickers use this list; GetFilePickerTypesList turns the pipe-separated pairs of
    /// display name and pattern into picker file types.
    /// </summary>
    public static readonly FilePickerFileType[] SaveFileDialogFilterOfSupportedFormats = "JPEG Image|*.jpg;*.jpeg|Portable Network Graphics|*.png|Windows Bitmap|*.bmp".GetFilePickerTypesList().ToArray();
    public static readonly RoutedCommand CopyLinkCommand = new("CopyLink");
    public static readonly RoutedCommand CopyQrCommand = new("CopyQr");
    public static readonly RoutedCommand ViewInCloudCommand = new("ViewInCloud");
    public static readonly RoutedCommand SaveQrToFileCommand = new("SaveQrToFile");

    static PanoramaTile()
    {
        // These defaults, padding 3 and border 1, apply to PanoramaTile only, not to other
        // UserControls.
        PaddingProperty.OverrideMetadata<PanoramaTile>(new StyledPropertyMetadata<Thickness>(new Thickness(3)));
        BorderThicknessProperty.OverrideMetadata<PanoramaTile>(new StyledPropertyMetadata<Thickness>(new Thickness(1)));
    }

    public bool ShowFooter
    {
        get => GetValue(ShowFooterProperty);
        set => SetValue(ShowFooterProperty, value);
    }
    public static readonly StyledProperty<bool> ShowFooterProperty = AvaloniaProperty.Register<PanoramaTile, bool>(nameof(ShowFooter), true);

    public bool PopupDisabled
    {
        get => GetValue(PopupDisabledProperty);
        set => SetValue(PopupDisabledProperty, value);
    }
    /// <summary>
    /// Because the property inherits, setting it on an ancestor disables popups for every tile
    /// below that ancestor.
    /// </summary>
    public static readonly StyledProperty<bool> PopupDisabledProperty = AvaloniaProperty.Register<PanoramaTile, bool>(nameof(PopupDisabled), inherits: true);

    public bool PopupHidden
    {
        get => GetValue(PopupHiddenProperty);
        set => SetValue(PopupHiddenProperty, value);
    }
    /// <summary>
    /// Set on each pointer enter when the popup would run past the bottom of the screen or too far
    /// past its right edge.
    /// </summary>
    public static readonly StyledProperty<bool> PopupHiddenProperty = AvaloniaProperty.Register<PanoramaTile, bool>(nameof(PopupHidden));

    public bool PopupFlipped
    {
        get => GetValue(PopupFlippedProperty);
        set => SetValue(PopupFlippedProperty, value);
    }
    /// <summary>
    /// Set on each pointer enter when the popup would run past the right edge of the screen.
    /// </summary>
    public static readonly StyledProperty<bool> PopupFlippedProperty = AvaloniaProperty.Register<PanoramaTile, bool>(nameof(PopupFlipped));

    public Stretch StretchThumbnail
    {
        get => GetValue(StretchThumbnailProperty);
        set => SetValue(StretchThumbnailProperty, value);
    }
    public static readonly StyledProperty<Stretch> StretchThumbnailProperty = AvaloniaProperty.Register<PanoramaTile, Stretch>(nameof(StretchThumbnail));

    private PanoramaManagement _management;
    private Popup _popup;

    /// <summary>
    /// Starts true and then follows the manager's EnablePopupsEvent; while it is false, hovering
    /// opens nothing.
    /// </summary>
    private bool _canOpenPopup;
    /// <summary>
    /// True from the kebab click until Flyout_Closed. While it is true, the popup does not open,
    /// and only a forced close can close it.
    /// </summary>
    private bool _flyoutOpen;
    private readonly ISafeClipboard _safeClipboard;
    private readonly FileSystem.IFileSystemProvider _fileSystemProvider;
    private readonly ShellExecutor _shellExecutor;

    public PanoramaTile()
    {
        _canOpenPopup = true;
        // The services are resolved from the shared container before InitializeComponent, so they
        // are ready before any handler can run.
        AvaloniaContext.Current.Resolve(out _safeClipboard);
        AvaloniaContext.Current.Resolve(out _fileSystemProvider);
        AvaloniaContext.Current.Resolve(out _shellExecutor);
        InitializeComponent();
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);

        var window = EltadorWindow.GetWindow(this);
        // A weak handler keeps the window from holding the tile alive, and the lambda unsubscribes
        // it. Deactivating the window force-closes the popup even while the flyout is open.
        window.Deactivated += WeakEventHandler.Build(new EventHandler(ForceClosePopupRequested), this, h => window.Deactivated -= h);

        // When there is no ancestor manager, the tile still works but takes no part in shared
        // close and enable coordination.
        _management = this.FindAncestorOfType<PanoramaManagement>();
        if (_management != null)
        {
            // With the Direct strategy, these fire only for events raised on the manager itself,
            // as OpenPopup does.
            _management.AddHandler(PanoramaManagement.ClosePopupsEvent, ForceClosePopupRequested, RoutingStrategies.Direct);
            _management.AddHandler(PanoramaManagement.EnablePopupsEvent, CanOpenChanged, RoutingStrategies.Direct);
        }

        // _popup is set in OnApplyTemplate; when the template has no element named "Popup", no
        // popup handlers are attached.
        if (_popup != null)
        {
            _popup.Child.PointerExited += PopupChild_PointerExited;
            _popup.Child.PointerCaptureLost += PopupChild_PointerCaptureLost;
            _popup.Opened += Popup_Opened;
        }
    }

    private void CanOpenChanged(object sender, EnablePopupEventArgs e)
    {
        _canOpenPopup = e.Enabled;
    }

    private void ForceClosePopupRequested(object sender, EventArgs e)
    {
        ClosePopup(true);
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext != null)
        {
            // The cast throws if DataContext is not a PanoramaViewModel.
            ViewModel = (PanoramaViewModel)DataContext;
            PropertyChangedWeakEventManager.AddHandler(ViewModel, (a, b) =>
            {
                // This lets CanExecute_ViewLinkNotNull re-evaluate after ViewLink changes.
                RoutedCommand.InvalidateRequerySuggested();
            }, this);
        }
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        _popup = e.NameScope.Find<Popup>("Popup");
    }

    private async void Popup_Opened(object sender, EventArgs e)
    {
        /// There is an hidden behaviour (hope has been fixed in Avalonia11)
        /// where the child is opened AFTER the popup has been opened
        /// Because of that, IsPointerOverPopup is false here.
        /// (The original issue is logged as https://github.com/AvaloniaUI/Avalonia/issues/7939)
        /// As a workaround we introduce an artificial delay.
        await Task.Delay(30);

        // If the pointer left during the delay, the popup closes here, unless the flyout is open.
        if (!_popup.IsPointerOverPopup)
        {
            ClosePopup();
        }
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        base.OnUnloaded(e);

        if (_management != null)
        {
            _management.RemoveHandler(PanoramaManagement.ClosePopupsEvent, ForceClosePopupRequested);
            _management.RemoveHandler(PanoramaManagement.EnablePopupsEvent, CanOpenChanged);
        }

        _popup.Child.PointerExited -= PopupChild_PointerExited;
        _popup.Child.PointerCaptureLost -= PopupChild_PointerCaptureLost;
        _popup.Opened -= Popup_Opened;
    }

    protected override void OnPointerEntered(PointerEventArgs e)
    {
        base.OnPointerEntered(e);

        // Example: the tile is at (1800, 900) on a 1920x1080 screen with origin (0,0), and the
        // popup wants 300x200. refHeight = 1110 > 1080, so the popup is hidden; refWidth = 2110 >
        // 1920, so it is flipped. With a 150-wide tile, the hide limit for width is 2070, so width
        // alone would also hide it.
        var pos = this.PointToScreen(new Point());
        var screen = ScreenHelper.ScreenFromPoint(pos, EltadorWindow.GetWindow(this).Screens.All);
        var refHeight = (pos.Y + _popup.Child.DesiredSize.Height + 10) - screen.Bounds.Y;
        var refWidth = (pos.X + _popup.Child.DesiredSize.Width + 10) - screen.Bounds.X;

        PopupHidden = refHeight > screen.Bounds.Height || refWidth > (screen.Bounds.Width + Bounds.Width);
        PopupFlipped = refWidth > screen.Bounds.Width;

        // Opening needs all four: the manager allows popups, no flyout is open, popups are not
        // disabled, and the view model is not processing.
        if (_canOpenPopup && !_flyoutOpen && !PopupDisabled && !ViewModel.IsProcessing)
        {
            OpenPopup();
        }
    }

    private void PopupChild_PointerExited(object sender, PointerEventArgs e)
    {
        ClosePopup();
    }

    private void PopupChild_PointerCaptureLost(object sender, PointerCaptureLostEventArgs e)
    {
        ClosePopup();
    }

    /// <summary>
    /// Marking the event handled stops the click from going further. The flag then holds the popup
    /// open until Flyout_Closed clears it.
    /// </summary>
    private void KebabMenu_Click(object sender, RoutedEventArgs e)
    {
        _flyoutOpen = true;
        e.Handled = true;
    }

    private void Flyout_Closed(object sender, EventArgs e)
    {
        _flyoutOpen = false;
        ClosePopup();
    }

    private void OpenPopup()
    {
        // Raising this on the manager force-closes the popup of every tile registered with it,
        // this one included, just before this one opens.
        _management?.RaiseEvent(new RoutedEventArgs(PanoramaManagement.ClosePopupsEvent));
        _popup.Open();
    }

    /// <summary>
    /// A forced close skips the flyout guard; window deactivation and the manager's close event use
    /// it.
    /// </summary>
    private void ClosePopup(bool force = false)
    {
        // Kebab menu is open
        if (!_flyoutOpen || force)
        {
            _popup.Close();
        }
    }

    private async void SaveToFile_Click(object sender, RoutedEventArgs e)
    {
        /// Updates the filename default of files shortened by a whole Revit Project
        static string updateFileName(string projectTitle)
        {
            // Only a lowercase ".rvt" suffix is removed: "Site.rvt" becomes "Site", and null stays
            // null.
            return projectTitle != null && projectTitle.EndsWith(".rvt") ? projectTitle.Substring(0, projectTitle.Length - 4) : projectTitle;
        }

        var fileName = updateFileName(ViewModel.Project);
        // The time is converted to local time and formatted with the invariant culture and only
        // hyphens between fields, so the suggested name contains no colons.
        var timestamp = ViewModel.TimeOfCreation.ToLocalTime().ToString("yyyy-MM-dd-HH-mm-ss", System.Globalization.CultureInfo.InvariantCulture);
        var suggestedName = $"{Panorama.Panorama_Title}_{fileName}_{timestamp}.jpg";

        var storageProvider = TopLevel.GetTopLevel(this).StorageProvider;
        var file = await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            FileTypeChoices = SaveFileDialogFilterOfSupportedFormats,
            SuggestedFileName = suggestedName,
            Title = Panorama.Save_Title
        });

        // A cancelled picker returns null, and nothing is saved.
        if (file is null)
            return;

        // TryGetLocalPath returns null when the picked item has no local file path.
        var filepath = file.TryGetLocalPath();
        var success = await ViewModel.SaveToFileAsync(filepath);

        // On failure, the message shows only the file name, not the full path.
        if (!success)
        {
            var title = Panorama.Save_Error_Title;
            var body = string.Format(Panorama.Save_Error_Body, Path.GetFileName(filepath));

            await MessageBox.ShowAsync(EltadorWindow.GetWindow(this), title, body, b => b.WithOkButton());
        }
    }

    private void CanExecute_ViewLinkNotNull(object sender, CanExecuteRoutedEventArgs e)
    {
        // Commands that use this check stay disabled until the view model has a view link.
        e.CanExecute = ViewModel.ViewLink != null;
    }

    private void ViewInCloud_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        _shellExecutor.Execute(ViewModel.ViewLink);
    }

    private async void CopyLink_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        var window = EltadorWindow.GetWindow(this);
        // A false result, not an exception, is what leads to the error box below.
        var success = await _safeClipboard.TrySetTextAsync(window, ViewModel.ViewLink);

        if (!success)
        {
            await MessageBox.ShowAsync(window, Panorama.CopyQR_ClipboardError_Title, Panorama.CopyQR_ClipboardError_Body, b => b.WithOkButton());
        }
    }

    private async void CopyQr_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        var window = EltadorWindow.GetWindow(this);
        // The QR image goes to the clipboard; a false result shows the same clipboard error as the
        // link copy.
        var success = await _safeClipboard.TrySetImageAsync(window, ViewModel.QRCode);

        if (!success)
        {
            await MessageBox.ShowAsync(window, Panorama.CopyQR_ClipboardError_Title, Panorama.CopyQR_ClipboardError_Body, b => b.WithOkButton());
        }
    }

    private async void SaveQrToFile_Executed(object sender, ExecutedRoutedEventArgs e)
    {
        // The suggested name is built from the panorama title and the view id, for example
        // "<title>_qr_<ViewId>.jpg".
        var storageProvider = TopLevel.GetTopLevel(this).StorageProvider;
        var file = await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            FileTypeChoices = SaveFileDialogFilterOfSupportedFormats,
            SuggestedFileName = Panorama.Panorama_Title + "_qr_" + ViewModel.ViewId + ".jpg",
            Title = Panorama.SaveQR_Title
        });

        if (file is null)
            return;

        var filepath = file.TryGetLocalPath();
        // The stream is opened before the format is chosen, and the using declaration disposes it
        // on both return paths.
        using var stream = _fileSystemProvider.OpenWrite(filepath);

        var format = PanoramaUtils.FilepathToFormat(filepath);
        // The format comes from the chosen path. BMP is written from the QR code's raw bytes and
        // size through WriteBmpToStream; every other format is encoded by the QR object.
        if (format == SKEncodedImageFormat.Bmp)
        {
            PanoramaUtils.WriteBmpToStream(stream, ViewModel.QRCode.Bytes, ViewModel.QRCode.Width, ViewModel.QRCode.Height);
            return;
        }

        // With SkiaSharp's 0 to 100 quality scale, 100 is the highest setting.
        ViewModel.QRCode.Encode(stream, format, 100);
    }
}
