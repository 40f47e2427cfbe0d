namespace Eltador.License.Services;

/// <summary>The products a licence session is opened for.</summary>
public enum ProductId
{
    Eltador,
    Impact,
}
