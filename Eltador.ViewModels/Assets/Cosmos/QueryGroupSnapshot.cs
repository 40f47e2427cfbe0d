namespace Eltador.ViewModels.Assets.Cosmos;

/// <summary>A category of a library snapshot: its id, name and how many variants it holds.</summary>
public partial record QueryGroupSnapshot(Guid Id, string Name, int Count, object? Icon);
