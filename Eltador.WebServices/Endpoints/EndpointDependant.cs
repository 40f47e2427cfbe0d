namespace Eltador.Endpoints;

/// <summary>
/// One value per environment, for example a service's base address or its key.
/// </summary>
public class EndpointDependant<T>
{
    public T Production { get; set; }

    public T Sandbox { get; set; }

    public T Local { get; set; }

    public T this[EndpointType type] => type switch
    {
        EndpointType.Production => Production,
        EndpointType.Sandbox => Sandbox,
        EndpointType.Local => Local,
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
    };
}
