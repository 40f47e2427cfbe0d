using Eltador.Cad.Materials;

namespace Eltador.ViewModels.Materials.Listing;

/// <summary>Names a material of the document across list reloads.</summary>
public sealed record MaterialEntryId(ICadMaterial Material);
