using Avalonia;
using Avalonia.Controls;
using Eltador.BuildingPerformance;
using Eltador.ViewModels.BuildingPerformance;

namespace Eltador.Views.BuildingPerformance;

/// <summary>
/// A view of a single room of the thermal comfort analysis.
/// </summary>
public partial class RoomView : UserControl
{
	/// <summary>
	/// Read by the XAML to set the Invalid or NotAvailable class on the result grid, which greys
	/// out its text and icons and the comfort indicator.
	/// </summary>
	public static readonly StyledProperty<AnalysisResultState> AnalysisStateProperty;

	/// <summary>
	/// Passed down to the room-type picker.
	/// </summary>
	public static readonly StyledProperty<BuildingType?> SelectedBuildingTypeProperty;

	/// <summary>
	/// The analysis result state of the current instance.
	/// </summary>
	public AnalysisResultState AnalysisState
	{
		get => GetValue(AnalysisStateProperty);
		set => SetValue(AnalysisStateProperty, value);
	}

	/// <summary>
	/// The selected building type of the current instance.
	/// </summary>
	public BuildingType? SelectedBuildingType
	{
		get => GetValue(SelectedBuildingTypeProperty);
		set => SetValue(SelectedBuildingTypeProperty, value);
	}

	/// <summary>
	/// Properties are registered here rather than in field initializers.
	/// </summary>
	static RoomView()
	{
		AnalysisStateProperty = AvaloniaProperty.Register<RoomView, AnalysisResultState>
			(nameof(AnalysisState));
		SelectedBuildingTypeProperty = AvaloniaProperty.Register<RoomView, BuildingType?>
			(nameof(SelectedBuildingType));
	}

	/// <summary>
	/// The XAML binds to the data context and to this control's own properties by parent lookup.
	/// </summary>
	public RoomView()
	{
		this.InitializeComponent();
	}
}
