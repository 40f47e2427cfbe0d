namespace Eltador.Endpoints;

/// <summary>
/// The environment whose services the clients talk to.
/// </summary>
public enum EndpointType
{
    Production,
    Sandbox,
    Local
}
