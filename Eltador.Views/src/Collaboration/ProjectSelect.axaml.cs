/*
 * Shows a searchable list of projects grouped under hub header rows, and opens the project the
 * user picks. When a ProjectSelectViewModel becomes the data context, its Projects are wrapped in
 * a view filtered by SearchText, which feeds a view sorted by hub and then project name. Every
 * change to the sorted view raises ProjectsPlusHubs again, which rebuilds the list with a header
 * entry before each hub's first project. Loading goes through RefreshProjectsAsync, which cancels
 * any earlier load, shows a loading bar and reports failures in a message box. Clicking an item,
 * or pressing Enter or Space on it, selects it and runs the Open command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Eltador.AvaloniaTheme;
using Eltador.Collections;
using Eltador.ViewModels.Collaboration;
using Eltador.Views.Collaboration;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Eltador.Views.Collaboration;

public partial class ProjectSelect : UserControl
{
    public ProjectSelect()
    {
        InitializeComponent();
    }

    public ProjectSelectViewModel? ViewModel => DataContext as ProjectSelectViewModel;

    /// <summary>
    /// Rebuilt on every read, so each get allocates a new list from the current sorted view.
    /// </summary>
    public IEnumerable<ProjectViewModel>? ProjectsPlusHubs => AddHubsToProjects();
    public static readonly DirectProperty<ProjectSelect, IEnumerable<ProjectViewModel>?> ProjectsPlusHubsProperty = AvaloniaProperty.RegisterDirect<ProjectSelect, IEnumerable<ProjectViewModel>?>(
        nameof(ProjectsPlusHubs), o => o.ProjectsPlusHubs);

    private string? _searchText;
    public string? SearchText
    {
        get => _searchText;
        set
        {
            if (_searchText != value)
            {
                _searchText = value;
                // Re-runs FilterProjects over every project; the sorted view and ProjectsPlusHubs
                // follow through their change notifications.
                _filteredProjects?.Filter();
            }
        }
    }
    private FilteredObservableCollectionView<ProjectViewModel>? _filteredProjects;
    private SortedObservableCollectionView<ProjectViewModel>? _sortedProjects;

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is ProjectSelectViewModel viewModel)
        {
            // The filter comes before the sort, so the sorted view only ever holds matching
            // projects.
            _filteredProjects = new FilteredObservableCollectionView<ProjectViewModel>(viewModel.Projects, FilterProjects);
            _sortedProjects = new SortedObservableCollectionView<ProjectViewModel>(_filteredProjects, SortProjects);
            CollectionChangedWeakEventManager.AddHandler(_sortedProjects, OnSortedCollectionChanged, this);
            _ = RefreshProjectsAsync();
        }
    }

    private IEnumerable<ProjectViewModel>? AddHubsToProjects()
    {
        if (_sortedProjects == null) { return null; }
        var result = new List<ProjectViewModel>(_sortedProjects);
        string? hubName = null;
        // Example: sorted [A/p1, A/p2, B/p3]. At i=0, hub A differs from null and a header goes in
        // at 0+0. At i=2, hub B differs; the offset result.Count - sorted.Count is 1, so a header
        // goes in at 3, giving [A, p1, p2, B, p3].
        for (int i = 0; i < _sortedProjects.Count; i++)
        {
            // Headers are only correct because SortProjects keeps each hub's projects together; a
            // hub whose name is null gets no header when it comes first.
            if (string.Compare(_sortedProjects[i].Hub.Name, hubName, StringComparison.InvariantCulture) != 0)
            {
                // Header entries carry the hub with a null project.
                result.Insert(i + (result.Count - _sortedProjects.Count), new ProjectViewModel(_sortedProjects[i].Hub, null));
                hubName = _sortedProjects[i].Hub.Name;
            }
        }
        return result;
    }

    private CancellationTokenSource? _refreshCancel;
    private async Task RefreshProjectsAsync()
    {
        Cursor = new Cursor(StandardCursorType.AppStarting);
        LoadingBar.IsVisible = true;
        // The earlier load's OperationCanceledException is caught and ignored, so replacing a load
        // shows no error.
        _refreshCancel?.Cancel();
        // The local copy lets the finally block clear the field only if no newer refresh has
        // already replaced it.
        var refreshCancel = _refreshCancel = new CancellationTokenSource();
        try
        {
            if (ViewModel != null)
                await ViewModel.RefreshProjectsAsync(refreshCancel.Token);
        }
        catch (OperationCanceledException)
        {
        }
        catch (HttpRequestException ex)
        {
            ShowErrorMessage(Localization.BimTrack.ProjectSelect_Error_Body + "\n\n" + ex.Message);
        }
        catch
        {
            ShowErrorMessage(Localization.BimTrack.ProjectSelect_Error_Body);
        }
        finally
        {
            LoadingBar.IsVisible = false;
            ClearValue(CursorProperty);
            if (ReferenceEquals(_refreshCancel, refreshCancel))
                _refreshCancel = null;
            refreshCancel.Dispose();
        }
    }
    private void ShowErrorMessage(string message)
    {
        // Not awaited, so the refresh's finally block runs without waiting for the box to be
        // dismissed.
        _ = Dispatcher.UIThread.InvokeAsync(async () =>
        {
            await MessageBox.ShowAsync(EltadorWindow.GetWindow(this), Localization.BimTrack.Title, message, b => b.WithOkButton(), MessageBox.ErrorIcon);
        });
    }
    protected override void OnUnloaded(RoutedEventArgs e)
    {
        // Stops an in-flight load; it ends through the cancellation catch without a message.
        _refreshCancel?.Cancel();
        base.OnUnloaded(e);
    }

    private void Refresh_CanExecute(object? sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = IsVisible && ViewModel != null;
    }
    private void Refresh_Executed(object? sender, ExecutedRoutedEventArgs e)
    {
        _ = RefreshProjectsAsync();
        e.Handled = true;
    }

    /// <summary>
    /// An empty or null search matches everything; otherwise a case-insensitive match on either the
    /// hub name or the project name keeps the project.
    /// </summary>
    private bool FilterProjects(ProjectViewModel project) =>
        string.IsNullOrEmpty(SearchText) ||
        project.Hub.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase) ||
        project.Project.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase);
    private int SortProjects(ProjectViewModel a, ProjectViewModel b)
    {
        var hubComparison = string.Compare(a.Hub.Name, b.Hub.Name, StringComparison.InvariantCulture);
        return hubComparison == 0 ? string.Compare(a.Project.Name, b.Project.Name, StringComparison.InvariantCulture) : hubComparison;
    }
    private void OnSortedCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        RaisePropertyChanged(ProjectsPlusHubsProperty, null, ProjectsPlusHubs);
    }

    private void ProjectList_ContainerPrepared(object? sender, ContainerPreparedEventArgs e)
    {
        // The class marker stops handlers being added twice when a container is prepared again.
        // Passing true means they also run for events the ListBoxItem already handled.
        if (!e.Container.Classes.Contains(nameof(ProjectList_ContainerPrepared)))
        {
            e.Container.AddHandler(InputElement.PointerPressedEvent, ProjectItem_PointerPressed, RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
            e.Container.AddHandler(InputElement.KeyDownEvent, ProjectItem_KeyPressed, RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
            e.Container.Classes.Add(nameof(ProjectList_ContainerPrepared));
        }
        ClickTracking.AddGenerateIdHandler(e.Container, ProjectListItem_OnGenerateId);
    }

    private void ProjectListItem_OnGenerateId(object? sender, GenerateIdEventArgs e)
    {
        e.Id = "BimTrackProjectItem";
    }

    private void ProjectItem_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        SelectProject((ListBoxItem)sender!);
        e.Handled = true;
    }
    private void ProjectItem_KeyPressed(object? sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Enter:
            case Key.Space:
                SelectProject((ListBoxItem)sender!);
                e.Handled = true;
                break;
        }
    }
    private void SelectProject(ListBoxItem item)
    {
        ProjectList.SelectedItem = (ProjectViewModel)item.Content!;
        // Open receives ViewModel.SelectedProject rather than the item's content directly, and
        // null when there is no view model.
        ApplicationCommands.Open.Execute(ViewModel?.SelectedProject, this);
    }
}
