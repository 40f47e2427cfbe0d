namespace Chaos.WebServices.Endpoints;

public interface IEnvironments
{
    /// <summary>
    /// The endpoint of the environment this process talks to.
    /// </summary>
    IEndpoint CreateEndpoint(EnvironmentDependant<string> addresses);
}
