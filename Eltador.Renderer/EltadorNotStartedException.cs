namespace Eltador.Renderer;

/// <summary>The renderer is not running.</summary>
public partial class EltadorNotStartedException() : Exception("The renderer is not running.");
