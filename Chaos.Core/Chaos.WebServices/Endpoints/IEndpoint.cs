namespace Chaos.WebServices.Endpoints;

public interface IEndpoint
{
    Uri Uri { get; }
}
