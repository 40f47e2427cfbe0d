namespace Eltador.Execution;

public class ProcessProvider : IProcessProvider
{
}
