namespace Eltador.Threading;

/// <summary>The renderer runs in the plug-in's process here, so there is no connection to restart.</summary>
public class CadConnectionRestartDispatcher : ICadConnectionRestartDispatcher
{
}
