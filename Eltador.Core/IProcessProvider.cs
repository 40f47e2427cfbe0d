namespace Eltador.Execution;

/// <summary>Starts other programs.</summary>
public partial interface IProcessProvider
{
}
