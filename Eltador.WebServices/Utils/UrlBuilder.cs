namespace Eltador.WebServices.Utils;

/// <summary>
/// Builds an address from a base, a relative path and query parameters (escaped; null values
/// left out).
/// </summary>
public class UrlBuilder
{
    private readonly Uri _baseUri;
    private readonly List<string> _query = new();
    private string _relativePath = "";

    private UrlBuilder(Uri baseUri)
    {
        _baseUri = baseUri;
    }

    public static UrlBuilder From(Uri baseUri) => new(baseUri);

    public UrlBuilder UseRelativePath(string relativePath)
    {
        _relativePath = relativePath;
        return this;
    }

    public UrlBuilder AddQuery(string name, string? value)
    {
        if (value != null)
            _query.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value));
        return this;
    }

    public Uri Build()
    {
        var uri = new Uri(_baseUri, _relativePath);
        return _query.Count == 0 ? uri : new UriBuilder(uri) { Query = string.Join("&", _query) }.Uri;
    }
}
