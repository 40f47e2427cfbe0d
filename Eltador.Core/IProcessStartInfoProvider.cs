namespace Eltador.Execution;

/// <summary>How the product's own programs are started.</summary>
public interface IProcessStartInfoProvider
{
}
