/*
 * An immutable record of the address that a service's client is sent to.
 */
namespace Eltador.Endpoints;

public sealed record WebServiceEndpoint(Uri Uri) : IWebServiceEndpoint;
