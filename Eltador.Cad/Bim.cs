namespace Eltador.Cad.Bim;

/// <summary>A building element of the model.</summary>
public interface IBimElement
{
}
