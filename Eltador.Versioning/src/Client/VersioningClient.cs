using Eltador.Versioning.Dto;

using Eltador.Network;
using Eltador.Threading.Tasks;

namespace Eltador.Versioning.Client
{

    /// <summary>
    /// Provides client functionalities for interacting with the Eltador Versioning web service.
    /// This class handles requests for software update data and installer information.
    /// </summary>
    public class VersioningClient : IVersioningClient
    {

        /// <summary>
        /// Gets the base URI of the Versioning web service endpoint.
        /// </summary>
        private Uri BaseUri => _endpoint.Uri;

        /// <summary>
        /// Both dependencies come from the caller; the constructor does no null checks, so null
        /// fails on first use.
        /// </summary>
        private readonly IHttpProvider _httpProvider;
        private readonly IWebServiceEndpoint _endpoint;

        /// <summary>
        /// Initializes a new instance of the <see cref="VersioningClient"/> class.
        /// This constructor uses dependency injection to acquire a <see cref="IHttpProvider"/> and a
        /// <see cref="IWebServiceEndpoint"/> for communication with the Versioning web service.
        /// </summary>
        /// <param name="httpProvider">The HTTP provider used to send web requests.</param>
        /// <param name="endpoint">The web service endpoint configuration for the Versioning service.</param>
        public VersioningClient(IHttpProvider httpProvider, IWebServiceEndpoint endpoint)
        {
            _httpProvider = httpProvider;
            _endpoint = endpoint;
        }

        /// <summary>
        /// Asynchronously retrieves software update information based on the provided client data.
        /// Sends a GET request to the 'update_data' endpoint with URL-encoded query parameters.
        /// </summary>
        /// <param name="request">The request object containing current client version and platform information.</param>
        /// <returns>
        /// A task that represents the asynchronous operation.
        /// The task's result is an <see cref="UpdateDataResponse"/> containing the latest version, if there is
        /// a newer version that is important, the URL to download the installer, and release notifications.
        /// </returns>
        public async Task<UpdateDataResponse> GetUpdateDataAsync(UpdateDataRequest request)
        {
            
            // A relative path keeps the base path only if BaseUri ends with a slash, as the
            // default endpoints do; without it the last segment is replaced.
            var uri = new Uri(BaseUri, $"update_data");
            // The request object is flattened into query parameters; error handling for failed
            // statuses rests with the provider.
            return await _httpProvider.GetUrlEncodedAsync<UpdateDataRequest, UpdateDataResponse>(uri, request).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously retrieves the latest version number as a plaintext string for a specified platform, release kind, and target product.
        /// </summary>
        /// <param name="platform">The target operating system or platform (e.g., Windows, macOS).</param>
        /// <param name="kind">The type of release (e.g., Alpha, Release).</param>
        /// <param name="target">The specific product or plugin (e.g., SketchUp, Revit).</param>
        /// <returns>
        /// A task that represents the asynchronous operation.
        /// The task's result is a string containing the latest version number, or an empty string if unsuccessful.
        /// </returns>
        public async Task<string> GetLatestVersionAsync(Platform platform, ReleaseKind kind, Target target)
        {
            // Enums format by name, so Win, Release and Sketchup give
            // "Win/Release/versions/Sketchup/latest".
            var uri = new Uri(BaseUri, $"{platform}/{kind}/versions/{target}/latest");
            // The response is disposed on return, so the body must be read before leaving the
            // method.
            using var response = await _httpProvider.GetAsync(uri).ConfigureAwait(false);

            // Any non-success status collapses to an empty string, so callers cannot tell a
            // missing version from a server error.
            if (response.IsSuccessStatusCode)
            {
                // The body is returned as-is, with no trimming or quote removal.
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Asynchronously retrieves the latest installer information for a specified platform, release kind, and target product.
        /// Sends a GET request to the API endpoint designed for latest installers.
        /// </summary>
        /// <param name="platform">The target operating system or platform (e.g., Windows, macOS).</param>
        /// <param name="kind">The type of release (e.g., Alpha, Release).</param>
        /// <param name="target">The specific product or plugin (e.g., SketchUp, Revit).</param>
        /// <returns>
        /// A task that represents the asynchronous operation.
        /// The task's result is an <see cref="Installer"/> DTO containing details about the latest installer.
        /// </returns>
        public async Task<Installer> GetLatestInstallersAsync(Platform platform, ReleaseKind kind, Target target)
        {
            // Same route shape as the version lookup, under "installers" instead of "versions".
            var uri = new Uri(BaseUri, $"{platform}/{kind}/installers/{target}/latest");
            // Unlike GetLatestVersionAsync, status handling here is left entirely to GetJsonAsync.
            return await _httpProvider.GetJsonAsync<Installer>(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// Asynchronously retrieves a list of all available installers for a specified platform, release kind, and target product.
        /// </summary>
        /// <param name="platform">The target operating system or platform (e.g., Windows, macOS).</param>
        /// <param name="kind">The type of release (e.g., Alpha, Release).</param>
        /// <param name="target">The specific product or plugin (e.g., SketchUp, Revit).</param>
        /// <returns>
        /// A task that represents the asynchronous operation.
        /// The task's result is an <see cref="InstallerCollection"/> DTO containing details about all available installers
        /// and potentially the client's currently installed version.
        /// </returns>
        public async Task<InstallerCollection> GetInstallersAsync(Platform platform, ReleaseKind kind, Target target)
        {
            // Without "latest", the route returns every installer plus the current one as an
            // InstallerCollection.
            var uri = new Uri(BaseUri, $"{platform}/{kind}/installers/{target}");
            return await _httpProvider.GetJsonAsync<InstallerCollection>(uri).ConfigureAwait(false);
        }

    }
}
