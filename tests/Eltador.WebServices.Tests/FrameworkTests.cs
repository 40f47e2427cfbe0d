using System.Net;
using Eltador.Endpoints;
using Eltador.Network;
using Eltador.WebServices.Errors;
using Eltador.WebServices.Filters;
using Newtonsoft.Json;

namespace Eltador.WebServices.Tests;

public class FrameworkTests
{
    [Fact]
    public async Task ErrorBodiesBecomeApiErrorsAndOtherBodiesKeepTheirStatus()
    {
        var endpoint = new WebServiceEndpoint(new Uri("http://127.0.0.1:1/service/"));
        var sent = new ErrorHandlingApiClient(new AnsweringProvider(HttpStatusCode.Conflict,
            "{\"Kind\":\"Conflict\",\"Message\":\"Taken\",\"Context\":{\"Guid\":\"x\"}}"), endpoint, "items");
        var conflict = await Assert.ThrowsAsync<ApiClientException>(() => sent.GetAsync<string>("a"));
        Assert.Equal((ApiErrorKind.Conflict, "Taken"), (conflict.Error.Kind, conflict.Message));

        var proxy = new ErrorHandlingApiClient(new AnsweringProvider(HttpStatusCode.BadGateway, "<html>down</html>"), endpoint, "items");
        var failure = await Assert.ThrowsAsync<ApiClientException>(() => proxy.PostAsync<string>(new { }, "a"));
        Assert.Equal(ApiErrorKind.Unknown, failure.Error.Kind);
        Assert.Equal(HttpStatusCode.BadGateway, ((HttpRequestException)failure.InnerException!).StatusCode);
        Assert.Equal(HttpStatusCode.BadGateway, (await proxy.PostAsync(new { }, "a")).StatusCode);
    }

    [Fact]
    public async Task RoutesAppendToTheEndpointAndBasePath()
    {
        var provider = new AnsweringProvider(HttpStatusCode.OK, "[]");
        var client = new ErrorHandlingApiClient(provider, new WebServiceEndpoint(new Uri("http://127.0.0.1:1/api/")), "migration");
        await client.PostAsync<Guid[]>(Array.Empty<Guid>(), "migrate-range");
        Assert.Equal("http://127.0.0.1:1/api/migration/migrate-range", provider.LastUri!.ToString());
    }

    [Fact]
    public void OneOrManyIsASingleValueOrAnArray()
    {
        var one = new FilterRequest { Guids = Guid.Empty };
        var many = new FilterRequest { Guids = new OneOrMany<Guid>([Guid.Empty, Guid.Empty]) };
        Assert.Equal("{\"Guids\":\"00000000-0000-0000-0000-000000000000\"}", JsonConvert.SerializeObject(one));
        Assert.StartsWith("{\"Guids\":[", JsonConvert.SerializeObject(many));
        Assert.Equal(2, JsonConvert.DeserializeObject<FilterRequest>(JsonConvert.SerializeObject(many))!.Guids!.Count());
        Assert.False(JsonConvert.DeserializeObject<FilterRequest>(JsonConvert.SerializeObject(one))!.Guids!.IsMany);
    }

    [Fact]
    public void ServicesBaseMapsEveryHostUnderIt()
    {
        var table = new EndpointDependant<string> { Production = "https://api.example/v3/", Sandbox = "https://sbx.example/v3/" };
        Assert.Equal("http://127.0.0.1:5180/sbx.example/v3/",
            new WebServicesEndpoints(EndpointType.Sandbox, "http://127.0.0.1:5180").CreateEndpoint(table).Uri.ToString());
        Assert.Equal("https://api.example/v3/", new WebServicesEndpoints(EndpointType.Production, null).CreateEndpoint(table).Uri.ToString());
    }

    private sealed class AnsweringProvider(HttpStatusCode status, string body) : IHttpProvider
    {
        public Uri? LastUri { get; private set; }

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        {
            LastUri = request.RequestUri;
            return Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(body) });
        }
    }
}
