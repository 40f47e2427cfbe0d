namespace Eltador.Endpoints;

/// <summary>
/// The environment comes from ELTADOR_ENDPOINT (Production, Sandbox or Local; Production when
/// unset). When ELTADOR_SERVICES_BASE holds a base address, every service is reached under it as
/// {base}{original host}{original path}, for example
/// http://127.0.0.1:5180/api.panorama-service.example/v3/, so one local server can stand in for all.
/// </summary>
public class WebServicesEndpoints : IWebServiceEndpoints
{
    public const string EndpointVariable = "ELTADOR_ENDPOINT";
    public const string ServicesBaseVariable = "ELTADOR_SERVICES_BASE";

    private readonly Uri? _servicesBase;

    public WebServicesEndpoints()
        : this(Enum.Parse<EndpointType>(Environment.GetEnvironmentVariable(EndpointVariable) is { Length: > 0 } type ? type : nameof(EndpointType.Production), true),
            Environment.GetEnvironmentVariable(ServicesBaseVariable))
    {
    }

    public WebServicesEndpoints(EndpointType endpointType, string? servicesBase)
    {
        CurrentEndpointType = endpointType;
        if (!string.IsNullOrEmpty(servicesBase))
            _servicesBase = new Uri(servicesBase.EndsWith('/') ? servicesBase : servicesBase + "/");
    }

    public EndpointType CurrentEndpointType { get; }

    public IWebServiceEndpoint CreateEndpoint(EndpointDependant<string> endpoint)
    {
        var uri = new Uri(endpoint[CurrentEndpointType]);
        if (_servicesBase != null)
            uri = new Uri(_servicesBase, uri.Host + uri.AbsolutePath);
        return new WebServiceEndpoint(uri);
    }
}
