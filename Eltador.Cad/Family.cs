namespace Eltador.Cad.Assets;

/// <summary>A loadable family of the CAD document (Revit), named within its category.</summary>
public partial record Family(string Name, string Category);
