using System.ComponentModel;

namespace Eltador.ViewModels.BuildingPerformance;

/// <summary>Colours the analysed rooms in the renderer by one value.</summary>
public interface IBuildingPerformanceRoomVisualizator : INotifyPropertyChanged
{
    /// <summary>The value shown; null shows no rooms.</summary>
    RoomEnergyType? ActiveEnergyType { get; set; }

    double MinEnergyValue { get; }

    double MaxEnergyValue { get; }

    /// <summary>An analysis result is there to show.</summary>
    bool IsAvailable { get; }

    bool IsEnabled { get; }

    void EnableVisualization();

    void DisableVisualization();

    bool IsEnergyTypeDataZero(RoomEnergyType energyType);
}
