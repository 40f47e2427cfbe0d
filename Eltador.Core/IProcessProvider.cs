namespace Eltador.Execution;

/// <summary>Starts other programs.</summary>
public interface IProcessProvider
{
}
