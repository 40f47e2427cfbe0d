using System.Threading.Tasks;
using Avalonia.Collections;
using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance;

// The room list's view model and the grouped rooms its grid shows.
public partial class RoomList
{
	private readonly ThermalComfortPanelViewModel _viewModel;
	private Task? _rebuildVisualTreeTask;

	public DataGridCollectionView Buildings { get; }
}
