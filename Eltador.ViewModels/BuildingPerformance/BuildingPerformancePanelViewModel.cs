using System.Windows.Input;
using Eltador.BuildingPerformance;
using Eltador.License.Services;

namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>The building-performance panel: its title, the licence session of the product (the panel's
/// content shows only with a valid one) and cancelling the analysis.</summary>
public class BuildingPerformancePanelViewModel : ObservableObject
{
    private readonly IChaosSessionManager _sessionManager;
    private string _title = Localization.BuildingPerformance.ThermalComfort_EnergyPerformanceAnalysis_Title;
    private IProductSession? _session;
    private bool _hasLicense;
    private ChaosLicenseError? _licenseError;

    public BuildingPerformancePanelViewModel(IBuildingPerformanceEngine engine, IChaosSessionManager sessionManager)
    {
        _sessionManager = sessionManager;
        CancelAnalysisCommand = new RelayCommand(engine.CancelAnalysis);
        sessionManager.ProductSessionChanged += (_, e) =>
        {
            if (ReferenceEquals(e.Session, _session))
            {
                UpdateLicense(e.Session);
            }
        };
        LicenseTask = BeginLicenseSessionAsync();
    }

    public string Title { get => _title; set => SetProperty(ref _title, value); }

    public bool HasLicense { get => _hasLicense; private set => SetProperty(ref _hasLicense, value); }

    /// <summary>Why there is no licence (the licence page to show); null while one is held.</summary>
    public ChaosLicenseError? LicenseError { get => _licenseError; private set => SetProperty(ref _licenseError, value); }

    public ICommand CancelAnalysisCommand { get; }

    /// <summary>Ends when the licence service answered.</summary>
    public Task LicenseTask { get; }

    /// <summary>Gives the licence back (leaving the mode).</summary>
    public void CancelLicenseSession()
    {
        _session?.Dispose();
        _session = null;
        HasLicense = false;
    }

    private async Task BeginLicenseSessionAsync()
    {
        try
        {
            _session = await _sessionManager.BeginSessionAsync(ProductId.Impact, CancellationToken.None);
            UpdateLicense(_session);
        }
        catch (Exception)
        {
            HasLicense = false;
            LicenseError = ChaosLicenseError.Unknown;
        }
    }

    private void UpdateLicense(IProductSession session)
    {
        HasLicense = session.State == ProductSessionState.Valid;
        LicenseError = HasLicense ? null : session.Error;
    }
}
