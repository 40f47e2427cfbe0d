namespace Eltador.Threading;

/// <summary>Restarts of the connection to the renderer.</summary>
public interface ICadConnectionRestartDispatcher
{
}
