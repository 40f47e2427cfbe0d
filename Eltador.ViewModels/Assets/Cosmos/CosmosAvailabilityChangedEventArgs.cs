namespace Eltador.ViewModels.Assets.Cosmos;

/// <summary>The online catalogue became reachable or unreachable.</summary>
public class CosmosAvailabilityChangedEventArgs(bool isAvailable) : EventArgs
{
    public bool IsAvailable { get; } = isAvailable;
}
