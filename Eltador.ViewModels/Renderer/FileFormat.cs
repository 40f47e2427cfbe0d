namespace Eltador.ViewModels.Renderer;

/// <summary>A file format the renderer reads or writes: its display title and file extensions (without dots).</summary>
public partial record FileFormat(string Title, IReadOnlyList<string> Extensions);
