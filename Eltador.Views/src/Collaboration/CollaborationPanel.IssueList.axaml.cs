/*
 * Drives the collaboration issue list: it wraps the view model's issues in a filtered view and
 * then a sorted view, and keeps each issue's age current with a one-second timer. Button clicks go
 * to view model commands, dialogs and the clipboard. The constructor starts an asynchronous load
 * that builds both views once the view model's issues are available, and only then starts the
 * timer, because every tick enumerates Issues. Long operations set ModalOperation to a loading
 * overlay with a cancellation source and clear it in a finally block. Internal factory methods
 * build header and sort-icon controls from theme resources and bindings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ColorPickers;
using Avalonia.Controls.Documents;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using BuildingPerformance;
using Eltador.AvaloniaTheme;
using Eltador.AvaloniaTheme.Controls;
using Eltador.AvaloniaTheme.Multimedia;
using Eltador.Cad;
using Eltador.Cad.Abstractions;
using Eltador.Collections;
using Eltador.Common;
using Eltador.Core;
using Eltador.FeatureFlags;
using Eltador.Localization;
using Eltador.MacInterop;
using Eltador.Settings;
using Eltador.SiteContext;
using Eltador.ViewModels;
using Eltador.ViewModels.Collaboration;
using Eltador.Views.Assets;
using SkiaSharp;
using IFileSystem = System.IO.Abstractions.IFileSystem;
using Image = Avalonia.Controls.Image;
using Path = System.IO.Path;
using Window = Avalonia.Controls.Window;

namespace Eltador.Views.Collaboration;

public partial class CollaborationPanel : UserControl, INotifyPropertyChanged, IPromptSave
{
    /// <summary>
    /// Tick period for refreshing each issue's time since last activity.
    /// </summary>
    private static readonly TimeSpan _updateAgeTimerInterval = TimeSpan.FromSeconds(1);

    private readonly EltadorViews _eltadorViews;

    private FilteredObservableCollectionView<ICollaborationIssue>? _filteredIssues;
    /// <summary>
    /// The default ordering is CompareIssues. The ComparisonFunction initializer can replace this
    /// readonly field, because init accessors are allowed to assign readonly fields.
    /// </summary>
    private readonly Comparer<ICollaborationIssue> _issueComparer = Comparer<ICollaborationIssue>.Create(CompareIssues);

    private readonly Dictionary<ICollaborationIssue, IssuePanel> _issuePanels = [];

    private readonly ApplicationContainer _panelContainer;

    private readonly CollaborationViewModel _viewModel;

    /// <summary>
    /// Created stopped. HandleIssueUpdatesAsync starts it only after Issues is assigned, which the
    /// tick handler below relies on.
    /// </summary>
    private readonly DispatcherTimer _updateIssueAgeTimer = new();

    private Comparison<ICollaborationIssue?>? _comparisonFunction;

    private ModalOperation? _modalOperation;

    private bool _showProfileFilters;

    public CollaborationPanel(CollaborationViewModel collab, ApplicationContainer application, EltadorViews views)
    {
        _viewModel = collab;
        _panelContainer = application;
        _eltadorViews = views;
        InitializeComponent();
        FilePickerController = new FilePickerController(
            _panelContainer.Resolve<EltadorWindow>(),
            _panelContainer.Resolve<IApplicationSettingsManager>());
        ShowCameraAzimuthAndElevation =
            _panelContainer.Resolve<FeatureManager>().IsFeatureEnabled("LiveSyncCameraSettings");
        // Read once here, because the property has no setter.
        IsReadOnly = _viewModel.BCF.ReadOnly;

        _updateIssueAgeTimer.Interval = _updateAgeTimerInterval;
        // Each tick walks the sorted view, so only issues that pass the current filter are
        // refreshed.
        _updateIssueAgeTimer.Tick += (_, _) =>
        {
            foreach (ICollaborationIssue issue in Issues)
            {
                issue.UpdateTimeSinceLastActivity();
            }
        };

        // Fire-and-forget. If the awaited issues are already complete, the await continues
        // synchronously and the views exist before the constructor returns. Otherwise they are
        // built later.
        _ = HandleIssueUpdatesAsync();
    }

    /// <summary>
    ///     Gets the controller object that defines the settings for file picker interactions.
    /// </summary>
    public FilePickerController FilePickerController { get; }

    /// <summary>
    ///     Specialized, filtered form of the collection of issues backed by <see cref="CollaborationViewModel.Issues" />.
    /// </summary>
    public FilteredObservableCollectionView<ICollaborationIssue>? FilteredIssues => _filteredIssues;

    /// <summary>
    ///     Sorted form of the collection of issues backed by <see cref="CollaborationViewModel.Issues" />.
    /// </summary>
    public SortedObservableCollectionView<ICollaborationIssue> Issues { get; private set; }

    /// <summary>
    /// Raises PropertyChanged on every set, even when the value does not change.
    /// </summary>
    public bool ShowProfileFilters
    {
        get => _showProfileFilters;
        set
        {
            _showProfileFilters = value;
            OnPropertyChanged();
        }
    }

    public AuthorPersonalizationViewModel AuthorPersonalization => _viewModel.AuthorPersonalization;

    public bool ShowCameraAzimuthAndElevation { get; }

    public Comparison<ICollaborationIssue?>? ComparisonFunction
    {
        get => _comparisonFunction;
        // Runs in an object initializer, which is after the constructor. The new comparer reads
        // _comparisonFunction on each comparison. If the load already built the views, Issues is
        // rebuilt over the same filtered view. Otherwise the pending load uses the replaced
        // _issueComparer when it completes.
        init
        {
            _comparisonFunction = value;
            _issueComparer = Comparer<ICollaborationIssue>.Create((x, y) => _comparisonFunction!(x, y));
            if (FilteredIssues != null)
            {
                Issues = new SortedObservableCollectionView<ICollaborationIssue>(FilteredIssues, _issueComparer);
            }
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public bool CanPromptSave()
    {
        return _viewModel.CanPromptSaveBCF();
    }

    public async Task PromptSaveAsync()
    {
        await _viewModel.PromptSaveBCF.ExecuteAsync();
    }

    public void UpdateConfigToDefault()
    {
        // Started without awaiting, so the click returns before the viewpoint config is saved.
        _ = _viewModel.SaveViewpointConfigToDefaultAsync();
    }

    /// <summary>
    /// Non-null while a loading overlay with a cancel source is shown. Setting it to null dismisses
    /// the overlay.
    /// </summary>
    public ModalOperation? ModalOperation
    {
        get => _modalOperation;
        private set
        {
            _modalOperation = value;
            OnPropertyChanged();
        }
    }

    public bool IsReadOnly { get; }

    /// <summary>
    ///     Reorders issue list based on current sort settings.
    /// </summary>
    public void ReorderIssueList()
    {
        ((SortedObservableCollectionView<ICollaborationIssue>)Issues).Resort();
    }

    private async void EditAssetsButton_Click(object? sender, RoutedEventArgs e)
    {
        AssetsPanel assetsPanel =
            new(_viewModel.AssetsFlyout,
                _viewModel.EltadorViewModel.EditorColorPickerViewModel,
                _panelContainer.Resolve<IFileSystem>());
        await _eltadorViews.OpenSidePanelAsync(assetsPanel);
    }

    private async Task HandleIssueUpdatesAsync()
    {
        // The view model exposes its issues as an awaitable, so this collection may only exist
        // after the view model finishes loading.
        ReadOnlyObservableCollection<ICollaborationIssue> issues = await _viewModel.Issues;
        // The predicate forwards each item to the view model, so the filter rules live there.
        _filteredIssues = new FilteredObservableCollectionView<ICollaborationIssue>(issues, FilterIssues);
        // Sorting sits on top of filtering, so only visible issues are ordered. It uses
        // _issueComparer as it stands when this line runs.
        Issues = new SortedObservableCollectionView<ICollaborationIssue>(_filteredIssues, _issueComparer);

        // Restart the updating timer
        _updateIssueAgeTimer.Stop();
        // Reached only after Issues is assigned, so the first tick never enumerates a missing
        // collection.
        _updateIssueAgeTimer.Start();

        // Asks routed commands to re-evaluate whether they can execute, now that the issue views
        // exist.
        RoutedCommand.InvalidateRequerySuggested();
    }

    private void BackButton_Click(object? sender, RoutedEventArgs e) => _ = _eltadorViews.OpenMainPanelAsync();

    private async void HandleCreateIssue(object? sender, RoutedEventArgs e)
    {
        // Profile validation runs before any issue is created. On failure, the error text and the
        // author settings are shown in a dialog owned by this control's window, and creation is
        // skipped.
        if (!ProfileValidator.ProfileMatchRequirements(out string error))
        {
            DialogWindow dialogWindow = new()
            {
                Title = Miscellaneous.Generic_Information_Name,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                EltadorTheme = EltadorTheme.Dark,
                Padding = new Thickness(0),
                ShowTitleBarSpacer = false,
                Content = new CollaborationInfoPanel
                {
                    ErrorMessageRequiredFields = error, AuthorPersonalization = AuthorPersonalization
                }
            };
            // Assumes this control is hosted directly in a Window.
            await dialogWindow.ShowDialog((Window)VisualRoot!);
            return;
        }

        await _viewModel.CreateIssue.ExecuteAsync();
    }

    private async void HandleLoadNewFile(object? sender, RoutedEventArgs e)
    {
        await _viewModel.BrowseBCFAsync();
    }

    private async void OnFilterChange(object? sender, RoutedEventArgs e)
    {
        // Without a loaded file there is nothing to reload, so only the view model's filter is
        // reapplied. With a file, the filter is applied by reloading from that file.
        if (string.IsNullOrEmpty(_viewModel.BCFFilePath.FilePath))
        {
            _viewModel.UpdateFilter();
            return;
        }

        // Apply the filter
        CancellationTokenSource cancelLoad = new();
        // Shows an indeterminate loading overlay while the panel switches and the file reloads.
        ModalOperation = new ModalOperation(Miscellaneous.Generic_Loading_Name, new ProgressBar { IsIndeterminate = true },
            cancelLoad);
        try
        {
            // Returns to the main panel before the reload starts.
            await _eltadorViews.OpenMainPanelAsync();
            await _viewModel.ReloadFromCurentFileAsync();
        }
        finally
        {
            // The overlay is removed even when either await throws.
            ModalOperation = null;
            cancelLoad.Dispose();
        }
    }

    /// <summary>
    /// Places null before any issue, then orders by Name with an ordinal, case-sensitive,
    /// culture-independent comparison. For example, "Beam" sorts before "beam" because 'B' is 66
    /// and 'b' is 98, and "Z1" sorts before "a1".
    /// </summary>
    private static int CompareIssues(ICollaborationIssue? x, ICollaborationIssue? y)
    {
        if (ReferenceEquals(x, y))
        {
            return 0;
        }

        if (x is null)
        {
            return -1;
        }

        if (y is null)
        {
            return 1;
        }

        return StringComparer.Ordinal.Compare(x.Name, y.Name);
    }

    private void IdSortButton_Click(object? sender, RoutedEventArgs e)
    {
        // Clearing the other button's direction leaves at most one of the two sort buttons with a
        // set direction.
        ButtonHelper.ToggleDirection((Button)sender!);
        TitleSortButton.ClearValue(ButtonHelper.ListSortDirectionProperty);
    }

    private void TitleSortButton_Click(object? sender, RoutedEventArgs e)
    {
        // Mirrors IdSortButton_Click, clearing the ID button's direction instead.
        ButtonHelper.ToggleDirection((Button)sender!);
        IdSortButton.ClearValue(ButtonHelper.ListSortDirectionProperty);
    }

    private void CopyCameraPosition_Click(object? sender, RoutedEventArgs e)
    {
        // Each copy handler does nothing when there is no session or camera.
        ICamera? camera = _viewModel.EltadorViewModel.Session?.Camera;
        if (camera == null)
        {
            return;
        }

        // The doubled braces emit literal braces around the values, so a position of (1, 2.5, 3)
        // is copied as {1, 2.5, 3}. Numbers use the current culture's default formatting.
        string positionString = $"{{{camera.Position.X}, {camera.Position.Y}, {camera.Position.Z}}}";
        _viewModel.CopyToClipboardCommand.Execute(positionString);
    }

    private void CopyCameraDirection_Click(object? sender, RoutedEventArgs e)
    {
        ICamera? camera = _viewModel.EltadorViewModel.Session?.Camera;
        if (camera == null)
        {
            return;
        }

        string direction = $"{{{camera.Direction.X}, {camera.Direction.Y}, {camera.Direction.Z}}}";
        _viewModel.CopyToClipboardCommand.Execute(direction);
    }

    private void CopyCameraUp_Click(object? sender, RoutedEventArgs e)
    {
        ICamera? camera = _viewModel.EltadorViewModel.Session?.Camera;
        if (camera == null)
        {
            return;
        }

        string up = $"{{{camera.Up.X}, {camera.Up.Y}, {camera.Up.Z}}}";
        _viewModel.CopyToClipboardCommand.Execute(up);
    }

    private void CopyCameraAzimuth_Click(object? sender, RoutedEventArgs e)
    {
        ICamera? camera = _viewModel.EltadorViewModel.Session?.Camera;
        if (camera == null)
        {
            return;
        }

        string azimuth = camera.Azimuth.ToString();
        _viewModel.CopyToClipboardCommand.Execute(azimuth);
    }

    private void CopyCameraElevation_Click(object? sender, RoutedEventArgs e)
    {
        ICamera? camera = _viewModel.EltadorViewModel.Session?.Camera;
        if (camera == null)
        {
            return;
        }

        // Elevation is taken from the camera's UpAngle.
        string elevation = camera.UpAngle.ToString();
        _viewModel.CopyToClipboardCommand.Execute(elevation);
    }

    private async void OpenIssueSnapshot_Click(object? sender, RoutedEventArgs e)
    {
        CancellationTokenSource cancelLoad = new();
        // The overlay is shown before the fetch, and its cancel source feeds the token passed to
        // GetImageAsync.
        ModalOperation = new ModalOperation(Miscellaneous.Generic_Loading_Name, new ProgressBar { IsIndeterminate = true },
            cancelLoad);
        // The command parameter must be the viewport whose image is shown, or the cast throws.
        IViewport viewport = (IViewport)((CommandRoutedEventArgs)e).Parameter!;

        Image displayedImage;
        try
        {
            // Cancelling through the overlay surfaces here as OperationCanceledException, which is
            // handled silently below.
            SKBitmap? image = await _viewModel.CollaborationImageProvider.GetImageAsync(viewport.Image, cancelLoad.Token);
            // When no image is produced, an info message is shown. Because the message is awaited
            // inside the try, the finally block runs only after it closes, so the overlay stays up
            // meanwhile.
            if (image == null)
            {
                await ShowMessageAsync(Localization.Collaboration.Issue_ScreenshotProcessingInfo_Body,
                    null, MessageBox.InformationIcon);
                return;
            }

            displayedImage = new Image
            {
                Source = (IImage?)ImageConverter.Convert(image, null)
            };
        }
        catch (OperationCanceledException)
        {
            // Not an issue, just stop
            return;
        }
        catch (Exception ex)
        {
            // Any other failure shows its message text and stops without opening a dialog.
            await ShowMessageAsync(Localization.Collaboration.ExternalSource_LoadingError, ex.Message, null);
            return;
        }
        finally
        {
            // Dismisses the overlay on every path, including cancellation and errors, before the
            // snapshot dialog opens.
            ModalOperation = null;
            cancelLoad.Dispose();
        }

        Window window = (Window)TopLevel.GetTopLevel(this)!;
        // The dialog sizes to the image but is capped at 95% of the owner window. For example, a
        // 1200x800 window allows at most 1140x760.
        DialogWindow snapshotWindow = new()
        {
            Content = displayedImage,
            Title = viewport.Owner.Title,
            SizeToContent = SizeToContent.WidthAndHeight,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            EltadorTheme = EltadorTheme.Dark,
            MaxWidth = window.Width * 0.95,
            MaxHeight = window.Height * 0.95,
            Padding = default,
            ShowTitleBarSpacer = false
        };
        await snapshotWindow.ShowDialog(window);
    }

    private bool FilterIssues(ICollaborationIssue? viewModel)
    {
        // Bound into the filtered view, so the view model decides visibility for each issue,
        // including null.
        return _viewModel.FilterIssues(viewModel);
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        // Copying the delegate to a local keeps a handler removed between the null check and the
        // call from causing a NullReferenceException.
        var handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    internal Button CreateIssueTitleHeader()
    {
        // The bindings have no source, so they read the properties named by IssueIdPropertyName
        // and IssueTitlePropertyName from the data context the button ends up with. The title also
        // becomes the tooltip.
        Heading1 heading = new()
        {
            Theme = (ControlTheme?)this.FindResource("TitleText"),
            [!ToolTip.TipProperty] = new Binding(IssueTitlePropertyName)
        };
        // Places the heading in column 1 of a surrounding grid.
        Grid.SetColumn(heading, 1);
        // The heading reads id, a colon, then the title, so an id of 12 and a title of "Wall
        // clash" show as "12: Wall clash". The id run is explicitly one-way.
        heading.Inlines!.Add(new Run
        {
            [!Run.TextProperty] = new Binding(IssueIdPropertyName) { Mode = BindingMode.OneWay }
        });
        heading.Inlines.Add(": ");
        heading.Inlines.Add(new Run
        {
            [!Run.TextProperty] = new Binding(IssueTitlePropertyName)
        });

        return new Button
        {
            Theme = (ControlTheme?)this.FindResource("SidePanelBackButtonTheme"),
            Content = heading
        };
    }

    internal Button CreateNewIssueHeader()
    {
        // Same button theme as the issue header, but with a fixed localized caption and no
        // bindings.
        return new Button
        {
            Theme = (ControlTheme?)this.FindResource("SidePanelBackButtonTheme"),
            Content = new Heading1
            {
                Text = Localization.Collaboration.CreateIssue_Button,
                Theme = (ControlTheme?)this.FindResource("TitleText")
            }
        };
    }

    internal Heading1 CreateCollaborationTitle()
    {
        // The left margin of 8 offsets the title inside the panel header.
        return new Heading1
        {
            Text = GeneralSettings.Collaboration_Title,
            Margin = new Thickness(8, 0, 0, 0),
            Theme = (ControlTheme?)this.FindResource("TitleText")
        };
    }

    internal Image CreateIdSortImage()
    {
        Image image = new() { Name = "IdSortImage" };
        // The IsDescending class is set exactly while IdSortButton's Content equals
        // ListSortDirection.Descending. The element-name binding needs the image to share a name
        // scope with IdSortButton.
        image.BindClass("IsDescending", new Binding("Content")
        {
            ElementName = "IdSortButton",
            Converter = MarkupSingletonValueConverter<IsEqualConverter>.Instance,
            ConverterParameter = ListSortDirection.Descending
        }, null);

        // The base style gives every Image the ascending icon. The next, more specific style
        // overrides it with the descending icon while the class is set, so the icon follows the
        // button.
        image.Styles.Add(new Style(x => x.OfType<Image>())
        {
            Setters = { new Setter(Image.SourceProperty, this.FindResource("NumericSortAscendingIcon")) }
        });
        image.Styles.Add(new Style(x => x.OfType<Image>().Class("IsDescending"))
        {
            Setters = { new Setter(Image.SourceProperty, this.FindResource("NumericSortDescendingIcon")) }
        });

        return image;
    }
}
