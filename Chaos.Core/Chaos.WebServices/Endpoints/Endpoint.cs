namespace Chaos.WebServices.Endpoints;

public sealed record Endpoint(Uri Uri) : IEndpoint;
