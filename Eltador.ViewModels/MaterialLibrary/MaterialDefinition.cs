namespace Eltador.ViewModels.MaterialLibrary;

/// <summary>The data of one material of the online library.</summary>
public record MaterialDefinition(Guid Id, int Revision, string Name, Guid CategoryId, bool IsNew, int TextureCount);
