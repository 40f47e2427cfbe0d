/*
 * Drives the site-context import dialog. Text typed into the search box is debounced for 300 ms
 * and turned into suggestions: a single parsed coordinate pair or the geocoding service's results.
 * ApplyQuery instead applies coordinates or the first result directly. Choosing a place through
 * ApplySearchSuggestion fills Parameters, clears the suggestions, enables the import and raises
 * LocationResultApplied. At construction, an open georeferenced active document preselects its own
 * location and north angle. Results from background work are posted to the captured context before
 * view state changes, and caught failures are reported through QueryError.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Eltador.Cad.SiteLocations;
using Eltador.Progress;
using Eltador.Renderer;
using Eltador.SiteContext;
using Eltador.SiteContext.Geocoding;

namespace Eltador.ViewModels.SiteContext;

/// <summary>The site-context import dialog: the address search with its suggestions, the chosen place and the import.</summary>
public partial class SiteContextImportDialogViewModel : ObservableObject
{
    /// <summary>
    /// Accepts "lat, lon", "lat; lon" or "lat lon", with an optional minus sign and a decimal
    /// point. For "48.2, 16.37" the groups are 48.2 and 16.37. A plus sign, an exponent or a comma
    /// used as a decimal separator does not match.
    /// </summary>
    private static readonly Regex CoordinatesPattern = new(@"^\s*(-?\d+(?:\.\d+)?)\s*[,; ]\s*(-?\d+(?:\.\d+)?)\s*$", RegexOptions.Compiled);

    private readonly IGeocodingService _geocodingService;
    private readonly ISiteContextController _siteContextController;
    private readonly Debouncer _searchDebouncer;
    private string _searchText = string.Empty;
    private IReadOnlyList<AddressSuggestionViewModel> _suggestions = [];
    private AddressSuggestionViewModel? _searchBoxSelectedItem;
    private bool _isSearchBoxPopupOpen;
    private GeocodingAddress? _address;
    private string? _importDisabledReason = Localization.SiteContext.Import_NoLocation_HelpText;
    private bool _hasFavoriteLocations;
    /// <summary>
    /// Source of the latest suggestion query. A newer query or a chosen place cancels it, so stale
    /// results are dropped.
    /// </summary>
    private CancellationTokenSource? _queryCancellation;
    /// <summary>
    /// Captured on the constructing thread; property changes from background work are posted back
    /// to it.
    /// </summary>
    private readonly SynchronizationContext? _context = SynchronizationContext.Current;

    public SiteContextImportDialogViewModel(IGeocodingService geocodingService, ISiteContextController siteContextController,
        IRendererActiveDocumentObserver activeDocument, ICadSiteLocations siteLocations)
    {
        _geocodingService = geocodingService;
        _siteContextController = siteContextController;
        // The action reads _searchText when it runs, not when the debounce started, so it searches
        // the latest text.
        _searchDebouncer = new Debouncer(() => _ = QuerySuggestionsAsync(_searchText), TimeSpan.FromMilliseconds(300));
        // Not awaited; when a location is found, it is applied later on the captured context.
        _ = TakeDocumentLocationAsync(activeDocument, siteLocations);
    }

    /// <summary>A suggestion query failed; the exception is in the arguments.</summary>
    public event EventHandler<UnobservedTaskExceptionEventArgs>? QueryError;

    /// <summary>A place was chosen: the map moves to it.</summary>
    public event EventHandler? LocationResultApplied;

    public SiteContextImportParameters Parameters { get; } = new();

    public bool HasParameters => true;

    public bool HasFavoriteLocations
    {
        get => _hasFavoriteLocations;
        private set => SetProperty(ref _hasFavoriteLocations, value);
    }

    public string SearchText
    {
        get => _searchText;
        set
        {
            // Null becomes empty, and only a real change restarts the debounce.
            if (SetProperty(ref _searchText, value ?? string.Empty))
            {
                _searchDebouncer.Debounce();
            }
        }
    }

    public IReadOnlyList<AddressSuggestionViewModel> Suggestions
    {
        get => _suggestions;
        private set => SetProperty(ref _suggestions, value);
    }

    public AddressSuggestionViewModel? SearchBoxSelectedItem
    {
        get => _searchBoxSelectedItem;
        set => SetProperty(ref _searchBoxSelectedItem, value);
    }

    public bool IsSearchBoxPopupOpen
    {
        get => _isSearchBoxPopupOpen;
        set => SetProperty(ref _isSearchBoxPopupOpen, value);
    }

    /// <summary>The address of the chosen place, when the search knew one.</summary>
    public GeocodingAddress? Address
    {
        get => _address;
        private set => SetProperty(ref _address, value);
    }

    /// <summary>Why the import cannot start; null when it can.</summary>
    public string? ImportDisabledReason
    {
        get => _importDisabledReason;
        private set => SetProperty(ref _importDisabledReason, value);
    }

    /// <summary>Runs the search box's text: coordinates are taken as they are, a name takes the first place found.</summary>
    public void ApplyQuery()
    {
        // Coordinates are checked first, so "10, 20" never reaches the geocoder. Blank text does
        // nothing after that.
        if (TryParseCoordinates(SearchText, out var location))
        {
            ApplySearchSuggestion(new GeoLocationAddress(location, null));
            return;
        }
        if (string.IsNullOrWhiteSpace(SearchText))
        {
            return;
        }
        // Not awaited and run with CancellationToken.None, so this search is not tracked by
        // _queryCancellation and a later choice does not cancel it.
        _ = ApplyFirstResultAsync(SearchText);
    }

    public void ApplySearchSuggestion(GeoLocationAddress geoLocationAddress)
    {
        // Cancels any suggestion query still running, so its results are dropped at its
        // cancellation check instead of reopening the popup.
        _queryCancellation?.Cancel();
        // The model's place and the area centre start equal, so the import's offset is zero until
        // the area is moved.
        Parameters.CurrentGeoLocation = geoLocationAddress.GeoLocation;
        Parameters.AreaCenter = geoLocationAddress.GeoLocation;
        Address = geoLocationAddress.Address;
        IsSearchBoxPopupOpen = false;
        Suggestions = [];
        // Any chosen place enables the import; nothing in this class sets a reason again
        // afterwards.
        ImportDisabledReason = null;
        LocationResultApplied?.Invoke(this, EventArgs.Empty);
    }

    public Task ImportAsync(IProgressInfo progressInfo, IDocumentAccess documentAccess, CancellationToken cancellationToken) =>
        _siteContextController.ImportAsync(Parameters, progressInfo, documentAccess, cancellationToken);

    private async Task ApplyFirstResultAsync(string query)
    {
        try
        {
            var results = await _geocodingService.SearchAsync(query, CancellationToken.None).ConfigureAwait(false);
            if (results.Count > 0)
            {
                // Only the first result is used. With no results, nothing changes and no error is
                // raised.
                _context.PostOrRun(() => ApplySearchSuggestion(results[0]));
            }
        }
        catch (Exception exception)
        {
            QueryError?.Invoke(this, new UnobservedTaskExceptionEventArgs(new AggregateException(exception)));
        }
    }

    private async Task QuerySuggestionsAsync(string query)
    {
        // Cancels the previous query first. The local copy lets this call check its own source
        // even after a newer query replaces the field.
        _queryCancellation?.Cancel();
        var cancellation = _queryCancellation = new CancellationTokenSource();
        try
        {
            // Coordinates give one suggestion without a service call; blank text gives an empty
            // list, which closes the popup.
            IReadOnlyList<GeoLocationAddress> results = TryParseCoordinates(query, out var location)
                ? [new GeoLocationAddress(location, null)]
                : string.IsNullOrWhiteSpace(query)
                    ? []
                    : await _geocodingService.SearchAsync(query, cancellation.Token).ConfigureAwait(false);
            // A newer query or a chosen place cancelled this one while it waited, so its results
            // are thrown away.
            if (cancellation.IsCancellationRequested)
            {
                return;
            }
            var suggestions = results.Select(r => new AddressSuggestionViewModel(r)).ToList();
            _context.PostOrRun(() =>
            {
                Suggestions = suggestions;
                // The first suggestion is preselected, and the popup opens only when there is
                // something to show.
                SearchBoxSelectedItem = suggestions.FirstOrDefault();
                IsSearchBoxPopupOpen = suggestions.Count > 0;
            });
        }
        catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
        {
        }
        catch (Exception exception)
        {
            QueryError?.Invoke(this, new UnobservedTaskExceptionEventArgs(new AggregateException(exception)));
        }
    }

    /// <summary>A georeferenced document starts the dialog at its own place.</summary>
    private async Task TakeDocumentLocationAsync(IRendererActiveDocumentObserver activeDocument, ICadSiteLocations siteLocations)
    {
        // Only the document that is active and open at construction is used; a later document
        // change does not run this again.
        if (activeDocument.Source is not { IsClosed: false } document)
        {
            return;
        }
        try
        {
            var siteLocation = await siteLocations.GetSiteLocationAsync(document).ConfigureAwait(false);
            if (siteLocation.GeoLocation is { } geoLocation)
            {
                // GeoLocation takes decimal degrees, so the site location's values are converted.
                var location = new GeoLocation((decimal)geoLocation.Latitude, (decimal)geoLocation.Longitude);
                _context.PostOrRun(() =>
                {
                    // Set before ApplySearchSuggestion, which leaves CadModelRotation alone, so
                    // the import uses the document's north angle.
                    Parameters.CadModelRotation = geoLocation.NorthAngle;
                    Parameters.FavoriteTooltip = string.Format(Localization.SiteContext.Import_DocumentLocation_HelpText, document.Name, location);
                    HasFavoriteLocations = true;
                    ApplySearchSuggestion(new GeoLocationAddress(location, null));
                });
            }
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            QueryError?.Invoke(this, new UnobservedTaskExceptionEventArgs(new AggregateException(exception)));
        }
    }

    private static bool TryParseCoordinates(string text, out GeoLocation location)
    {
        location = default;
        var match = CoordinatesPattern.Match(text);
        if (!match.Success
            || !decimal.TryParse(match.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
            || !decimal.TryParse(match.Groups[2].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)
            || Math.Abs(latitude) > 90 || Math.Abs(longitude) > 180)
        {
            return false;
        }
        location = new GeoLocation(latitude, longitude);
        return true;
    }
}
