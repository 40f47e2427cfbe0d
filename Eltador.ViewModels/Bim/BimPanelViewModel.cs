/*
 * Connects the element tree to a detail page. Selecting an element in GeometryList builds a detail
 * view model for it, and the page's exit clears both the page and the tree's selection. The
 * element list is loaded once from the remote CAD session when the panel is constructed, without
 * waiting for the load to finish.
 */
using Eltador.Cad;
using Eltador.Cad.Bim;
using Eltador.Cad.Remote;

namespace Eltador.ViewModels.Bim;

/// <summary>
/// The BIM mode's panel: the element tree of the rendered document and, for the selected element, its
/// detail page. Hosts that have no BIM data (<see cref="ICadConfiguration.IsBimSupported"/>) get the
/// tree's notice instead.
/// </summary>
public class BimPanelViewModel : ObservableObject
{
    private readonly ICad _cad;
    private readonly RemoteCadConsumer? _consumer;
    private BimElementDetailViewModel? _elementDetail;

    public BimPanelViewModel(ICad cad, RemoteCadConsumer? consumer = null)
    {
        _cad = cad;
        _consumer = consumer;
        GeometryList.ElementSelected += (_, item) => ShowDetail(item);
        // The load runs unawaited; its failures are caught inside and shown as the tree's notice
        // text.
        _ = LoadElementsAsync();
    }

    /// <summary>Raised when the selected element can't be shown.</summary>
    public event Action<Exception>? SelectionError;

    public BimGeometryListViewModel GeometryList { get; } = new();

    public BimElementDetailViewModel? ElementDetail
    {
        get => _elementDetail;
        private set => SetProperty(ref _elementDetail, value);
    }

    public async Task LoadElementsAsync()
    {
        if (!_cad.Configuration.IsBimSupported)
        {
            GeometryList.InfoText = Localization.Bim.Bim_NoInfo_Body;
            return;
        }
        // Without a remote session there are no elements to ask for, so the notice is the same as
        // for a host without BIM support.
        if (_consumer?.Session is not { } session)
        {
            GeometryList.InfoText = Localization.Bim.Bim_NoInfo_Body;
            return;
        }
        try
        {
            var elements = await session.GetAllBimElementsAsync();
            GeometryList.SetElements(elements);
            // An empty document shows the notice; any elements clear it.
            GeometryList.InfoText = elements.Length == 0 ? Localization.Bim.Bim_NoInfo_Body : null;
        }
        catch (Exception ex)
        {
            GeometryList.InfoText = ex.Message;
        }
    }

    private void ShowDetail(BimElementItemViewModel? item)
    {
        if (item == null)
        {
            ElementDetail = null;
            return;
        }
        try
        {
            // On exit the detail page is cleared first, then the selection. Clearing the selection
            // raises ElementSelected with null, which runs ShowDetail(null) and sets ElementDetail
            // to null again without harm.
            ElementDetail = new BimElementDetailViewModel(item.Element, () =>
            {
                ElementDetail = null;
                GeometryList.SelectedBimElement = null;
            });
        }
        catch (Exception ex)
        {
            // A failure while building the element's property groups goes to subscribers instead
            // of being thrown into the tree's selection setter.
            SelectionError?.Invoke(ex);
        }
    }
}
