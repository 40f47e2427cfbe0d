/*
 * Holds the feedback service's shared client options and its base URL for each environment. An
 * endpoint collection uses these to create the feedback endpoint.
 */
namespace Eltador.Feedback;

using Eltador.Endpoints;
using Eltador.WebServices;

public static class FeedbackWebServiceOptions
{
	public static ApiClientOptions ApiClientOptions { get; } = new();

	/// <summary>
	/// Each base URL ends with a slash so that relative paths such as request_upload are appended
	/// to it.
	/// </summary>
	public static EndpointDependant<string> Endpoint { get; } = new()
	{
		Production = "https://api2.feedback-service.example/v4/",
		Sandbox = "https://api2-sbx.feedback-service.example/v4/",
		Local = "https://localhost:44312/",
	};

	public static IWebServiceEndpoint UseFeedbackEndpoint(this IWebServiceEndpoints endpoints) =>
		endpoints.CreateEndpoint(Endpoint);
}
