namespace Eltador.Execution;

public partial class ProcessProvider : IProcessProvider
{
}
