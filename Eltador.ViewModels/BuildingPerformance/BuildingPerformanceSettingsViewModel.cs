/*
 * Holds the analysis settings for the renderer's active document. Load reads stored values on a
 * background task. Every later change to one of the four settings goes through Set, which raises
 * the derived properties and stores the settings once they are complete and consistent. Complete
 * means a location, a building type and a build year, plus a renovation year, if given, no earlier
 * than the build year. The location search runs once per text from an observable; each new text
 * cancels the previous search and clears the results.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Eltador.BuildingPerformance;
using Eltador.Renderer;
using Eltador.SiteContext;
using Eltador.SiteContext.Geocoding;
using Eltador.ViewModels.SiteContext;

namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>The project settings of the analysis (location, building type, build and renovation year),
/// stored with the renderer's document, and the location search.</summary>
public class BuildingPerformanceSettingsViewModel : ObservableObject
{
    private readonly IBuildingPerformanceStorage _storage;
    private readonly IRendererActiveDocumentObserver _documentObserver;
    private readonly IGeocodingService _geocodingService;
    private GeoLocationAddress? _location;
    private BuildingType? _selectedBuildingType;
    private int? _buildYear;
    private int? _renovationYear;
    private bool _forceHideError;
    private string? _searchMessage;
    /// <summary>
    /// The source of the latest search. A new search cancels it, so an older reply can't fill the
    /// list.
    /// </summary>
    private CancellationTokenSource? _searchCancellation;
    /// <summary>
    /// Set while Load copies stored values, so those values are not written straight back to
    /// storage.
    /// </summary>
    private bool _loading;

    public BuildingPerformanceSettingsViewModel(IBuildingPerformanceStorage storage, IRendererActiveDocumentObserver documentObserver, IGeocodingService geocodingService)
    {
        _storage = storage;
        _documentObserver = documentObserver;
        _geocodingService = geocodingService;
        // Load runs on a thread-pool thread, so its property changes are raised from there.
        LoadTask = Task.Run(Load);
    }

    /// <summary>Ends when the stored settings of the document are read.</summary>
    public Task LoadTask { get; }

    public GeoLocationAddress? Location { get => _location; set => Set(ref _location, value); }

    public BuildingType? SelectedBuildingType { get => _selectedBuildingType; set => Set(ref _selectedBuildingType, value); }

    public int? BuildYear { get => _buildYear; set => Set(ref _buildYear, value); }

    public int? RenovationYear { get => _renovationYear; set => Set(ref _renovationYear, value); }

    /// <summary>Hides the renovation error while another tab is shown.</summary>
    public bool ForceHideError
    {
        get => _forceHideError;
        set
        {
            if (SetProperty(ref _forceHideError, value))
            {
                RaisePropertyChanged(nameof(ShowLastRenovationErrorMessage));
            }
        }
    }

    /// <summary>The renovation year lies before the build year.</summary>
    public bool ShowLastRenovationErrorMessage => !ForceHideError && RenovationYear < BuildYear;

    /// <summary>
    /// Recomputed on each read; Set raises its change after any setting changes.
    /// </summary>
    public bool IsComplete => TryGetSettings(out _);

    public bool IsResetButtonVisible => Location != null;

    public ObservableCollection<AddressSuggestionViewModel> SearchResults { get; } = new();

    public string? SearchMessage { get => _searchMessage; private set => SetProperty(ref _searchMessage, value); }

    public bool TryGetSettings([NotNullWhen(true)] out BuildingPerformanceSettings? settings)
    {
        // A missing renovation year passes, because comparing null with a year gives false. For
        // example, build year 1990 with renovation 1985 fails; renovation 1990, or none, passes.
        settings = Location != null && SelectedBuildingType != null && BuildYear != null && !(RenovationYear < BuildYear)
            ? new BuildingPerformanceSettings(Location, SelectedBuildingType.Value, BuildYear.Value, RenovationYear)
            : null;
        return settings != null;
    }

    /// <summary>Searches places for each text the query gives; a newer text cancels the older search.</summary>
    public IDisposable ApplySearchQuery(IObservable<string> query) => query.Subscribe(new SearchObserver(this));

    private async Task SearchAsync(string? text)
    {
        // A suggestion's click clears the text while the list still selects it: the list changes after that.
        await Task.Yield();
        // The previous search is cancelled even for empty text, so clearing the box stops a
        // running search.
        _searchCancellation?.Cancel();
        SearchResults.Clear();
        if (string.IsNullOrWhiteSpace(text))
        {
            SearchMessage = null;
            return;
        }

        // The local copy is what gets checked after the await, because by then the field may
        // belong to a newer search.
        var cancellation = _searchCancellation = new CancellationTokenSource();
        SearchMessage = Localization.BuildingPerformance.Settings_Location_Searching;
        try
        {
            var results = await _geocodingService.SearchAsync(text, cancellation.Token);
            // If this search was cancelled but the service answered anyway, the list is left to
            // the newer search.
            if (cancellation.IsCancellationRequested)
            {
                return;
            }
            foreach (var result in results)
            {
                SearchResults.Add(new AddressSuggestionViewModel(result));
            }
            // An empty answer shows the no-results message; any results clear the message.
            SearchMessage = results.Count == 0 ? Localization.BuildingPerformance.Settings_Location_NoResults : null;
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception)
        {
            // Any other failure shows the error message, and the results stay empty.
            SearchMessage = Localization.BuildingPerformance.Settings_Location_SearchError;
        }
    }

    private void Load()
    {
        // Without stored data for the document, the settings stay empty.
        if (!_storage.BuildingPerformanceData.TryGetStoredData(_documentObserver.Source, out var data))
        {
            return;
        }

        _loading = true;
        Location = data.Location;
        SelectedBuildingType = data.BuildingType;
        BuildYear = data.BuildYear;
        RenovationYear = data.RenovationYear;
        _loading = false;
    }

    private void Set<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string? name = null)
    {
        // Nothing is raised or stored when the value is unchanged.
        if (!SetProperty(ref field, value, name))
        {
            return;
        }

        RaisePropertyChanged(nameof(IsComplete));
        RaisePropertyChanged(nameof(IsResetButtonVisible));
        RaisePropertyChanged(nameof(ShowLastRenovationErrorMessage));
        // Incomplete or inconsistent settings are not stored, so storage keeps the last complete
        // set.
        if (!_loading && TryGetSettings(out var settings))
        {
            _storage.BuildingPerformanceData.Store(_documentObserver.Source, new BuildingPerformanceData(settings.Location, settings.BuildingType, settings.BuildYear, settings.RenovationYear));
        }
    }

    private sealed class SearchObserver(BuildingPerformanceSettingsViewModel owner) : IObserver<string>
    {
        /// <summary>
        /// The task is not awaited; SearchAsync handles search failures itself.
        /// </summary>
        public void OnNext(string value) => _ = owner.SearchAsync(value);

        /// <summary>
        /// Completion and errors of the query are ignored; only new texts start searches.
        /// </summary>
        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
