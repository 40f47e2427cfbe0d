namespace Eltador.ViewModels.Renderer;

/// <summary>A file format the renderer reads or writes: its display title and file extensions (without dots).</summary>
public record FileFormat(string Title, IReadOnlyList<string> Extensions);
