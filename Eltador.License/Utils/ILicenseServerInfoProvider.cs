namespace Eltador.License.Utils;

/// <summary>Where the licence server is, as the licence service's settings say.</summary>
public class LicenseServerSettings
{
    public Uri? Url { get; init; }
}

/// <summary>The licence server's settings, read once the licence service is initialised.</summary>
public interface ILicenseServerInfoProvider
{
    LicenseServerSettings? Settings { get; }

    Task EnsureInitializedAsync();
}
