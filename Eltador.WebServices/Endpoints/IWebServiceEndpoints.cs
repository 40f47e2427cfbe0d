namespace Eltador.Endpoints;

/// <summary>
/// Picks each service's address for the current environment.
/// </summary>
public interface IWebServiceEndpoints
{
    EndpointType CurrentEndpointType { get; }

    IWebServiceEndpoint CreateEndpoint(EndpointDependant<string> endpoint);
}
