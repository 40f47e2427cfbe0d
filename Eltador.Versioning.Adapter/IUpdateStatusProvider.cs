using Eltador.Versioning.Dto;

namespace Eltador.Versioning.Adapter;

public interface IUpdateStatusProvider
{
    /// <summary>The newer version the service offers, or null when this one is the newest.</summary>
    Task<UpdateDataResponse?> QueryUpdateDataAsync();
}
